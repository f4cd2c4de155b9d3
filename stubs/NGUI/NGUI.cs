// Stand-in for the NGUI widgets the project uses: plain behaviours; nothing is drawn or animated.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
}

public class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public float duration = 1f;
    public Style style;
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
}
