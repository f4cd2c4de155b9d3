using Jalrinor.Scenes;

public abstract class ShooterSceneParam : SceneParam {
    /// <summary>
    /// The param stored for the scene, a new T stored there when there is none.
    /// </summary>
    public static T GetSceneParam<T>(string sceneName) where T : ShooterSceneParam, new() {
        T param = SceneManager.Instance.GetSceneParam(sceneName) as T;
        if(param == null) {
            param = new T();
            SceneManager.Instance.SetSceneParam(sceneName, param);
        }
        return param;
    }
}

public class MainSceneParam : ShooterSceneParam {
    public string uiStateName = "STATE_MAIN";
    public object[] messages = new object[0];
}

public class PlayingSceneParam : ShooterSceneParam {
}
