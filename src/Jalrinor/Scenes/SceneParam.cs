/*
 * Abstract base for the per-scene parameters stored in SceneManager by scene name.
 */
namespace Jalrinor.Scenes
{
    public abstract class SceneParam
    {
        protected SceneParam()
        {
        }
    }
}
