// Stand-in for the game server's client: each request is answered in process, with no network. It
// keeps the user name it was given and whether the rewards were collected.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.veltevia.gameserver.shooter
{
    public class ShooterResponse
    {
        public Types.RewardInfo Rewards { get; set; }

        public bool HasRewards
        {
            get { return Rewards != null; }
        }

        public long RewardRank { get; set; }

        public static class Types
        {
            public class RewardInfo
            {
                public List<Reward> RewardList { get; } = new List<Reward>();
            }

            public class Reward
            {
                public string ItemId { get; set; }

                public int ItemCount { get; set; }
            }
        }
    }

    public class ShooterClientPool
    {
        private static ShooterClientPool instance;

        public static ShooterClientPool Instance
        {
            get { return instance ?? (instance = new ShooterClientPool()); }
        }

        public string UserName { get; private set; }

        public bool RewardsCollected { get; private set; }

        public Task<ShooterResponse> AddOrUpdateUser(string name)
        {
            UserName = name;
            return Task.FromResult(new ShooterResponse());
        }

        public Task<ShooterResponse> Rewarded()
        {
            RewardsCollected = true;
            return Task.FromResult(new ShooterResponse());
        }
    }
}
