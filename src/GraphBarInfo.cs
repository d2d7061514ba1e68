/*
 * Holds one graph bar's lower-left and upper-right corner coordinates and its fill color as
 * immutable values.
 */
using iTextSharp.text;

public struct GraphBarInfo
{
    public readonly float llx;
    public readonly float lly;
    public readonly float urx;
    public readonly float ury;
    public readonly BaseColor color;

    public GraphBarInfo(float llx, float lly, float urx, float ury, BaseColor color)
    {
        this.llx = llx;
        this.lly = lly;
        this.urx = urx;
        this.ury = ury;
        this.color = color;
    }
}
