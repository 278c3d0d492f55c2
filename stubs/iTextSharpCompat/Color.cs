// Stand-in for iTextSharp 4.x's iTextSharp.text.Color (the port names it BaseColor).
namespace iTextSharp.text
{
    public class Color : BaseColor
    {
        public Color(System.Drawing.Color color) : base(color)
        {
        }
    }
}
