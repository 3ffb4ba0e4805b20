/*
 * A property attribute that carries a palette color, a color category, spacing and line sizes, and
 * a line color. The constructor sets only the category; the other public fields keep their
 * defaults unless they are given as named arguments where the attribute is applied.
 */
using UnityEngine;


public class ColorBackground : PropertyAttribute {

    public MaterialColor materialColor; 
    public ColorType type;
    public float spaceHeight;
    public float lineHeight;
    public float lineWidth;
    public Color lineColor = Color.red;

    public enum MaterialColor
    {
        None,
        RED,
        PINK,
        PURPLE,
        DEEP_PURPLE,
        INDIGO,
        BLUE,
        LIGHT_BLUE,
        CYAN,
        TEAL,
        GREEN,
        LIGHT_GREEN,
        LIME,
        YELLOW,
        AMBER,
        ORANGE,
        DEEP_ORANGE,
        BROWN,
        GREY,
        BLUE_GREY
    };

    public enum ColorType 
    {
        None,
        DebugOnly,
        ModelDependent,
        GUI,
        Susla
    };

    public ColorBackground(ColorType _type) {

        type = _type;

    }

	

}
