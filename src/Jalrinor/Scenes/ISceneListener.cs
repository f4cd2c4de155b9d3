/*
 * Receives callbacks for the start, progress and end of a scene load.
 */
namespace Jalrinor.Scenes
{
    public interface ISceneListener
    {
        void OnStartLoading();

        void OnProgressLoading(float progress);

        void OnStopLoading();
    }
}
