// Stand-in for iTextSharp 4.x's HTMLWorker: the LGPL port names the same class HtmlWorker.
using iTextSharp.text;

namespace iTextSharp.text.html.simpleparser
{
    public class HTMLWorker : HtmlWorker
    {
        public HTMLWorker(IDocListener document) : base(document)
        {
        }
    }
}
