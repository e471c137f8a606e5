// Stand-in for Unity's UI components: the fields and members the project's scripts use.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : Component
{
    public Color color = Color.white;
}

public class Image : Graphic
{
    public float fillAmount = 1f;
}

public class Text : Graphic
{
    public string text = "";
}

public class Button : Component
{
    public UnityEvent onClick = new UnityEvent();
    public Graphic targetGraphic;
    public Image image => targetGraphic as Image;
}

public class Toggle : Component
{
    /// <summary>
    /// A plain field: setting it fires no onValueChanged, unlike Unity's Toggle.
    /// </summary>
    public bool isOn;
}

public class InputField : Component
{
    public string text = "";
}

public class ScrollRect : Component
{
    public float horizontalNormalizedPosition;
}

public class GridLayoutGroup : Component
{
    public enum Constraint { Flexible, FixedRowCount }
    public Vector2 cellSize;
    public Constraint constraint;
    public int constraintCount;
}
