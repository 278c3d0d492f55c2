/*
 * Builds a joining-form PDF for an applicant and emails it along with a welcome message. The
 * action first loads an XML template file, replaces CDATA placeholder nodes with HTML-encoded
 * argument values, and reads the body text of the NewFBOWelcomeEmailJoiningThroughApp template. It
 * then lays out a single 25-column iTextSharp table cell by cell. The table mixes images loaded
 * from Regpdfimageslocation with labelled boxes for the applicant's and sponsor's details. The
 * table goes into an A4 document written to a memory stream, and the resulting bytes are passed
 * with the body text to the SMTP helpers. The HTTP response carries the substituted body text, not
 * the PDF.
 */
using SyneLin.Filters;
using SyneLin.Models;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Hosting;
using System.Xml.Linq;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {


        /// <summary>
        /// Every field arrives as a separate string argument. Fourteen of them are substituted into
        /// the email template, and a different, overlapping set is printed into the PDF. The PDF is
        /// built and mailed inside one using block, and the method then returns 200 OK with the
        /// template body. Any exception from file loading, image loading or sending propagates out
        /// before Ok is reached.
        /// </summary>
        [AccessTokenAuthorization(true)]
        public IHttpActionResult NewFBOWelcomeEmailJoiningThroughAppwithPDF12(string FBOSpouseId, string SponFname, string DistFname, string DistLname, string Address1,  string Statename, string Cityname, string CountryName, string Mobile1, string Mobile2, string PinCode, string Email, string SponEmail, string SponMobile, string sFullname , string smothermedian, string SMaritalStatus, string sAddress1, string sDateOfBirth, string SAAdharCardNo, string sPANNo,string SponLname,string FBONo ,string Salutations, string SponSalutation ,string PostalOfficeName,string SponMname, string DistMname ,string FboAddress1 , string FboAddress2, string FboAddress3,string FboAddress4,string SponAddress,string sponfirstname,string DistFirstname,string MailerDispatch,string Latitude,string Longitude,string IpAddress)
        {

            // str starts empty, so the email body and the response stay empty text if no template
            // element matches the query below.
            string str = "";
            // The template file is loaded from disk on every call, so the CDATA edits below change
            // only this request's in-memory copy and never the file. A missing file makes Load
            // throw before any PDF work begins.
            XDocument xmlDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            // The query is lazy and only runs in the foreach further down, after the CDATA
            // substitution. The elements it yields therefore already contain the replaced values.
            var templates = from template in xmlDoc.Descendants("EmailTemplates").Descendants("NewFBOWelcomeEmailJoiningThroughApp")
                       select template;

            // This collects every CDATA node anywhere in the file, not only those under the
            // selected template. Placeholders in other templates of the same file are also
            // replaced in this copy, which has no effect on the result because only one template's
            // description is read.
            var xcDatas = xmlDoc.DescendantNodes().OfType<XCData>();

            // A node matches only when its whole content is exactly one token. ToString renders
            // the node with its CDATA wrapper, so a node holding just @Email matches the Email
            // test, while a node holding @Email plus other text matches none. After a node is
            // replaced its text normally no longer equals any token, so the later tests in the
            // same pass skip it.
            foreach (var csData in xcDatas)
            {
                if (csData.ToString() == "<![CDATA[@FBOSpouseId]]>")
                {
                    // HtmlEncode turns characters such as < and & into entities, so the value
                    // shows as literal text in the HTML body. When it yields null for a null
                    // argument, the ?? stores an empty string instead.
                    csData.Value = HttpUtility.HtmlEncode(FBOSpouseId) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@SponFname]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(SponFname) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@DistFname]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(DistFname) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@Address1]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(Address1) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@Statename]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(Statename) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@Cityname]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(Cityname) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@CountryName]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(CountryName) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@Mobile1]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(Mobile1) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@Mobile2]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(Mobile2) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@PinCode]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(PinCode) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@Email]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(Email) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@SponEmail]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(SponEmail) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@SponMobile]]>")
                {
                    csData.Value = HttpUtility.HtmlEncode(SponMobile) ?? "";
                }
                if (csData.ToString() == "<![CDATA[@FBONo]]>")
                {
                    // Only FBONo of the fourteen substituted values is also printed in the PDF's
                    // header boxes. There it is used raw, not HTML-encoded.
                    csData.Value = HttpUtility.HtmlEncode(FBONo) ?? "";
                }

            }

            // If several template elements match, the last one's description wins. If the matching
            // element has no description child, the explicit string cast of the missing element
            // yields null and str becomes null.
            foreach (XElement node in templates)
            {
                // The string cast returns the concatenated text of the description element,
                // including the contents of any CDATA nodes replaced above.
                str = (string)node.Element("description");

            }

            // The page is A4 with margins of 2 points left and right and 10 points top and bottom.
            // The narrow side margins leave nearly the whole page width to the table.
            Document doc = new Document(PageSize.A4, 2f, 2f, 10f, 10f);
            HTMLWorker htmlParser = new HTMLWorker(doc);
            // The stream holds the PDF until the bytes are copied out. It is disposed at the end
            // of this block, after the send call has returned.
            using (MemoryStream memoryStream = new MemoryStream())
            {

                // The writer must be attached before doc.Open so it receives everything added to
                // the document. It is not referenced again because the document drives it.
                PdfWriter writer = PdfWriter.GetInstance(doc, memoryStream);
                // Open must come before any Add on the document.
                doc.Open();

                DataTable dt = new DataTable();
                string text = string.Empty;
                // lColor is used for all readable text. fontWhiteColor is used for the spacer
                // bars. fontColor is the accent used for box borders, the highlighted ID boxes and
                // the filled marker block.
                Color lColor = new Color(System.Drawing.Color.Black);
                Color fontWhiteColor = new Color(System.Drawing.Color.White);
                Color fontColor = new Color(System.Drawing.ColorTranslator.FromHtml("#ffc107"));

                // The table has 25 columns and 50 initial rows. Each visual row below is built so
                // its colspans add up to 25, for example 3 + 3 + 6 + 13 in the name rows. Changing
                // one span without adjusting a neighbour shifts every later cell into a different
                // position.
                Table datatableH = new Table(25, 50);
                // By default no cell has a border. Individual cells opt back in with Rectangle.BOX
                // and the accent BorderColor, which draws the boxed input fields.
                datatableH.Border = Rectangle.NO_BORDER; datatableH.Cellpadding = 1; datatableH.Cellspacing = 0; datatableH.DefaultCellBorder = Rectangle.NO_BORDER; datatableH.Alignment = Element.ALIGN_MIDDLE; datatableH.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;
                Cell cell;
                // BlankLine receives the table by reference. It is called between groups of cells
                // throughout the layout, and each call sits where a row of cells has just been
                // completed.
                BlankLine(ref datatableH);
                // The image path is a plain concatenation of Regpdfimageslocation and the file
                // name, so the prefix has to end with a path separator. GetInstance throws if the
                // file cannot be read, and then nothing is mailed.
                Image jpg = Image.GetInstance(Regpdfimageslocation + "FLPmobilelogopdf.png");
                // ScaleAbsolute sets the printed size directly in points (300 by 70 here),
                // whatever the source image's pixel size.
                jpg.ScaleAbsolute(300f, 70f);
                // The logo takes 18 of the 25 columns and 8 rows. The other 7 columns of those
                // rows are stacked as follows: a blank cell (2 rows), the FBO ID box (2), a blank
                // cell (1), the date label of 4 columns beside the date value of 3 columns (2),
                // and a blank cell (1). That gives 2 + 2 + 1 + 2 + 1 = 8 rows, matching the
                // rowspan.
                Cell celljpg = new Cell(new Chunk(jpg, 0, 0)) { Colspan = 18, Rowspan = 8 };
                datatableH.AddCell(celljpg);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, fontColor))) { Colspan = 7, Rowspan = 2 };
                datatableH.AddCell(cell);

                Phrase phrase = new Phrase();
                // The leading bar is 14-point text in the same colour as the cell's background, so
                // it does not show. Its larger size raises the line height so the 8-point text
                // sits in a taller box. The same trick with white bars appears in almost every
                // later phrase.
                phrase.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontColor)));
                phrase.Add(new Chunk(" Your FBO ID # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase.Add(new Chunk(FBONo, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                // UseAscender and UseDescender make the cell measure its text by the font's ascent
                // and descent. Together with ALIGN_MIDDLE this keeps the text centred vertically
                // in the box.
                cell = new Cell(phrase) { Colspan = 7, Rowspan = 2, Border = Rectangle.BOX, BackgroundColor = fontColor,  BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                cell.SetVerticalAlignment("center");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, fontColor))) { Colspan = 7, Rowspan = 1 };
                datatableH.AddCell(cell);

                // The joining date is today's date from the server clock in the form
                // day-month-year with a four-digit year. It is not taken from any argument.
                string todaydate = DateTime.Now.ToString("dd-MM-yyyy");
                Phrase phrase6 = new Phrase();
                phrase6.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase6.Add(new Chunk("Date of Joining: ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase6) { Colspan = 4, Rowspan = 2, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("Right");
                cell.SetVerticalAlignment("center"); datatableH.AddCell(cell);

                Phrase phrase7 = new Phrase();
                phrase7.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase7.Add(new Chunk(todaydate, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase7) { Colspan = 3, Rowspan = 2, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                cell.SetVerticalAlignment("center");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, fontColor))) { Colspan = 7, Rowspan = 1 };
                datatableH.AddCell(cell);


                // This is the column header row above the applicant's name: a 3-column blank for
                // the label column, then Title 3, Last Name 6 and First Name & Middle Name 13,
                // totalling 25. The value row below uses the same spans so each value sits under
                // its heading.
                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 3 };
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk("Title", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))) { Colspan = 3 };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);
                cell = new Cell(new Chunk("Last Name ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))) { Colspan = 6 };
                cell.SetVerticalAlignment("left"); cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk("First Name & Middle Name", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))) { Colspan = 13 };
                cell.SetVerticalAlignment("left"); cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);


                // The Applicant label fills the same 3 columns that the header row leaves blank.
                cell = new Cell(new Chunk("Applicant :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor))) { Colspan = 3, UseAscender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase8 = new Phrase();
                phrase8.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                // A space is prefixed to each applicant name value so the text does not touch the
                // box's left border.
                phrase8.Add(new Chunk(" " + Salutations, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase8) { Colspan = 3, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);

                Phrase phrase9 = new Phrase();
                phrase9.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase9.Add(new Chunk(" " + DistLname, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase9) { Colspan = 6, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);

                Phrase phrase10 = new Phrase();
                phrase10.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                // The first-name box prints DistFirstname. DistFname is used only in the email
                // template substitution.
                phrase10.Add(new Chunk(" " + DistFirstname, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase10) { Colspan = 13, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("left"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);

                BlankLine(ref datatableH);

                // A chunk wrapping a VerticalPositionMark acts as a separator inside the phrase.
                // The text before it stays at the left and what follows is pushed to the right
                // edge of the cell, which is how the marker block ends up at the far right of the
                // box.
                Chunk vertical = new Chunk(new VerticalPositionMark());
                Phrase phrase11 = new Phrase();
                phrase11.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase11.Add(new Chunk(" Mobile # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase11.Add(new Chunk(Mobile1, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase11.Add(vertical);
                // The bold bars on the accent background form one solid accent block. This single
                // Chunk instance is reused in the Mobile, Alt Contact, PAN and Email boxes.
                Chunk yellowBlock = new Chunk("||| ", FontFactory.GetFont("Tahoma", 10, Font.BOLD, fontColor));
                yellowBlock.SetBackground(fontColor);
                phrase11.Add(yellowBlock);
                phrase11.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                // This row is Mobile at 10 columns, a 1-column gap and the first address line at
                // 14, giving 25. The next rows repeat the 10 + 1 + 14 split, so the left column
                // lists Mobile, Alt Contact and PAN while the right column continues the address.
                cell = new Cell(phrase11) { Colspan = 10, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                Phrase phrase12 = new Phrase();
                phrase12.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase12.Add(new Chunk(" Address # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                // Only FboAddress1 carries the Address label. The following address boxes hold
                // FboAddress2 and then FboAddress3 with FboAddress4.
                phrase12.Add(new Chunk(FboAddress1, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase12) { Colspan = 14, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                Phrase phrase13 = new Phrase();
                phrase13.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase13.Add(new Chunk(" Alt Contact # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase13.Add(new Chunk(Mobile2, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase13.Add(vertical);
                phrase13.Add(yellowBlock);
                phrase13.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                cell = new Cell(phrase13) { Colspan = 10, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                Phrase phrase14 = new Phrase();
                phrase14.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase14.Add(new Chunk(" " + FboAddress2, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase14) { Colspan = 14, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                Phrase phrase15 = new Phrase();
                phrase15.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase15.Add(new Chunk(" PAN # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase15.Add(new Chunk(sPANNo, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase15.Add(vertical);
                phrase15.Add(yellowBlock);
                phrase15.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                cell = new Cell(phrase15) { Colspan = 10, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                Phrase phrase16 = new Phrase();
                phrase16.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                // FboAddress3 and FboAddress4 are joined with one space, and a null part
                // concatenates as an empty string.
                phrase16.Add(new Chunk(" "+FboAddress3 +" "+ FboAddress4, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase16) { Colspan = 14, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                // A 10-column blank keeps the left column empty on this row so the City box stays
                // aligned under the address boxes.
                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 10 };
                cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                // vertical1 is a second separator mark. It is shared by the City, State and
                // applicant Email boxes.
                Chunk vertical1 = new Chunk(new VerticalPositionMark());
                Phrase phrase17 = new Phrase();
                phrase17.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase17.Add(new Chunk(" City : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                // City stays at the left of the box, and the separator pushes Postal Office toward
                // the right edge of the same box.
                phrase17.Add(new Chunk(Cityname, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))); phrase17.Add(vertical1);
                phrase17.Add(new Chunk("   ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor)));
                phrase17.Add(new Chunk("Postal Office : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                // A null postal office name is replaced with empty text here; the other arguments
                // are passed to Chunk unchanged.
                phrase17.Add(new Chunk(PostalOfficeName ?? "", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase17.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                cell = new Cell(phrase17) { Colspan = 14, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);


                // This row is the Date of Birth label 6, value 4, gap 1 and State box 14, giving
                // 25.
                Phrase phrase18 = new Phrase();
                phrase18.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase18.Add(new Chunk("Date of Birth : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase18) { Colspan = 6, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("Right"); datatableH.AddCell(cell);

                Phrase phrase19 = new Phrase();
                phrase19.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                // sDateOfBirth is printed exactly as received. It is not parsed or reformatted.
                phrase19.Add(new Chunk(sDateOfBirth, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase19) { Colspan = 4, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);


                Phrase phrase20 = new Phrase();
                phrase20.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase20.Add(new Chunk(" State :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                // State is placed at the left of the box, and the separator pushes Postal Code,
                // printed from PinCode, to the right.
                phrase20.Add(new Chunk(Statename, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase20.Add(vertical1);
                phrase20.Add(new Chunk("   ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase20.Add(new Chunk("Postal Code : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase20.Add(new Chunk(PinCode, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase20.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                cell = new Cell(phrase20) { Colspan = 14, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                BlankLine(ref datatableH);

                // This row packs three label/value pairs into 6 + 4 + 1 + 4 + 2 + 3 + 5 = 25
                // columns: mother's maiden name, marital status and nationality.
                Phrase phrase21 = new Phrase();
                phrase21.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase21.Add(new Chunk("Mother's Maiden Name :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase21) { Colspan = 6, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase22 = new Phrase();
                phrase22.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase22.Add(new Chunk(smothermedian, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase22) { Colspan = 4, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                Phrase phrase23 = new Phrase();
                phrase23.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase23.Add(new Chunk("Maritial Status : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase23) { Colspan = 4, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase24 = new Phrase();
                phrase24.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase24.Add(new Chunk(SMaritalStatus, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase24) { Colspan = 2, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase25 = new Phrase();
                phrase25.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase25.Add(new Chunk("Nationality :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase25) { Colspan = 3, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase26 = new Phrase();
                phrase26.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                // The Nationality box shows CountryName.
                phrase26.Add(new Chunk(CountryName, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase26) { Colspan = 5, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                BlankLine(ref datatableH);

                // This row is the Mailer Dispatch label 5, its value 5, a gap 1, the Email label 2
                // and the applicant's email with the marker block 12, giving 25.
                Phrase phrase40 = new Phrase();
                phrase40.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase40.Add(new Chunk("Mailer Dispatch Mode :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase40) { Colspan = 5, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase41 = new Phrase();
                phrase41.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase41.Add(new Chunk(MailerDispatch, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase41) { Colspan = 5, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                Phrase phrase44 = new Phrase();
                phrase44.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase44.Add(new Chunk("Email :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase44) { Colspan = 2, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);

                Phrase phrase45 = new Phrase();
                phrase45.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase45.Add(new Chunk(Email, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                phrase45.Add(vertical1);
                phrase45.Add(yellowBlock);
                phrase45.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                cell = new Cell(phrase45) { Colspan = 12, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);


                BlankLine(ref datatableH);
                // This image is printed at 470 by 320 points across all 25 columns and 7 rows.
                Image jpg2 = Image.GetInstance(Regpdfimageslocation + "pdftandc5.jpg");
                jpg2.ScaleAbsolute(470f, 320f);
                Cell celljpg2 = new Cell(new Chunk(jpg2, 0, 0)) { Colspan = 25, Rowspan = 7 };
                datatableH.AddCell(celljpg2);

                BlankLine(ref datatableH);
                // The sponsor heading at 17 columns and the highlighted sponsor ID box at 8 share
                // one row of 25.
                cell = new Cell(new Chunk("YOUR SPONSOR’S DETAILS:", FontFactory.GetFont("Tahoma", 12, Font.BOLD, lColor))) { Colspan = 17 };
                cell.SetHorizontalAlignment("left");
                datatableH.AddCell(cell);

                Phrase phrase27 = new Phrase();
                // The bar here uses the accent colour because the box's background is also the
                // accent, matching the applicant's ID box in the header.
                phrase27.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontColor)));
                phrase27.Add(new Chunk(" Sponsor FBO ID # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase27.Add(new Chunk(FBOSpouseId, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase27) { Colspan = 8, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, VerticalAlignment = Element.ALIGN_MIDDLE,BackgroundColor=fontColor };
                cell.SetHorizontalAlignment("left");
                cell.SetVerticalAlignment("center");
                datatableH.AddCell(cell);
                BlankLine(ref datatableH);

                // The sponsor header row uses a 4-column label column instead of the applicant's
                // 3, so its spans are 4 + 3 + 6 + 12. The sponsor boxes are therefore offset by
                // one column from the applicant's boxes above.
                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 4 };
                datatableH.AddCell(cell);
                cell = new Cell(new Chunk("Title", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))) { Colspan = 3 };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);
                cell = new Cell(new Chunk("Last Name ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))) { Colspan = 6 };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);
                cell = new Cell(new Chunk("First Name", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor))) { Colspan = 12 };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center"); datatableH.AddCell(cell);
                
                // The sponsor value row repeats the 4 + 3 + 6 + 12 spans of its header row so each
                // value sits under its heading.
                Phrase phrase31 = new Phrase();
                phrase31.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase31.Add(new Chunk(" Sponsor : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase31) { Colspan = 4, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                datatableH.AddCell(cell);
                Phrase phrase32 = new Phrase();
                phrase32.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase32.Add(new Chunk(SponSalutation, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase32) { Colspan = 3, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);
                Phrase phrase33 = new Phrase();
                phrase33.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase33.Add(new Chunk(SponLname, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase33) { Colspan = 6, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);
                Phrase phrase34 = new Phrase();
                phrase34.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase34.Add(new Chunk(sponfirstname, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase34) { Colspan = 12, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center"); datatableH.AddCell(cell);

                BlankLine(ref datatableH);

                // A 4-column blank indents this row under the Sponsor label, followed by Mobile 7,
                // a gap 1 and Email 13.
                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 4 };
                datatableH.AddCell(cell);

                Phrase phrase35 = new Phrase();
                phrase35.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase35.Add(new Chunk(" Mobile # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase35.Add(new Chunk(SponMobile, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase35) { Colspan = 7, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 10, Font.NORMAL, lColor))) { Colspan = 1 };
                datatableH.AddCell(cell);

                Phrase phrase36 = new Phrase();
                phrase36.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase36.Add(new Chunk(" Email : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase36.Add(new Chunk(SponEmail, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase36) { Colspan = 13, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                BlankLine(ref datatableH);

                // The address row gives the label 5 columns and SponAddress the remaining 20.
                Phrase phrase37 = new Phrase();
                phrase37.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase37.Add(new Chunk("Sponsor’s Address :", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase37) { Colspan = 5, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("center");
                datatableH.AddCell(cell);

                Phrase phrase38 = new Phrase();
                phrase38.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase38.Add(new Chunk(SponAddress, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase38) { Colspan = 20, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("center"); cell.SetHorizontalAlignment("left"); datatableH.AddCell(cell);

                BlankLine(ref datatableH);
                // The second image is printed at 470 by 55 points across the full width.
                Image jpg4 = Image.GetInstance(Regpdfimageslocation + "pdftandc6.jpg");
                jpg4.ScaleAbsolute(470f, 55f);
                Cell celljpg4 = new Cell(new Chunk(jpg4, 0, 0)) { Colspan = 25, Rowspan = 8 };
                datatableH.AddCell(celljpg4);
                BlankLine(ref datatableH);
                // The stamp time uses a 24-hour clock and is read separately from the joining
                // date, so the two can fall on different days if a call runs across midnight.
                string todaydateandtime1 = DateTime.Now.ToString("dd-MM-yyyy:HH:mm:ss");
                // The line is built from the 6-point pieces " IP :" plus IpAddress and a comma,
                // then "( Latitude :" with Latitude, " longitude :" with Longitude and ")", then "
                // DTS :" with the time. All argument values are printed as received.
                Phrase phrase46 = new Phrase();
                phrase46.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 6, Font.BOLD, fontWhiteColor)));
                phrase46.Add(new Chunk(" IP :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase46.Add(new Chunk(IpAddress + ",", FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase46.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 6, Font.BOLD, fontWhiteColor)));
                phrase46.Add(new Chunk("(", FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase46.Add(new Chunk(" Latitude :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase46.Add(new Chunk(Latitude, FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase46.Add(new Chunk(" longitude :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase46.Add(new Chunk(Longitude + ") ", FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase46.Add(new Chunk(" DTS :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase46.Add(new Chunk(todaydateandtime1, FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                // The stamp spans the full row and is right-aligned.
                cell = new Cell(phrase46) { Colspan = 25, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("Right"); cell.SetHorizontalAlignment("Right"); datatableH.AddCell(cell);

                // Several BlankLine calls around a single full-width spacer cell separate the
                // first part of the form from the repeated header that follows.
                BlankLine(ref datatableH); BlankLine(ref datatableH); BlankLine(ref datatableH); BlankLine(ref datatableH);
                Phrase phrase47 = new Phrase();
                phrase47.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 6, Font.BOLD, fontWhiteColor)));
                cell = new Cell(phrase47) { Colspan = 25 };
                datatableH.AddCell(cell);
                BlankLine(ref datatableH); BlankLine(ref datatableH); BlankLine(ref datatableH); BlankLine(ref datatableH); BlankLine(ref datatableH);



                // The header block is repeated here with a fresh Image instance: an 18-column logo
                // beside a 7-column stack of 8 rows, laid out exactly as at the top.
                Image jpg1 = Image.GetInstance(Regpdfimageslocation + "FLPmobilelogopdf.png");
                jpg1.ScaleAbsolute(300f, 70f);
                Cell celljpg1 = new Cell(new Chunk(jpg1, 0, 0)) { Colspan = 18, Rowspan = 8 };
                datatableH.AddCell(celljpg1);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, fontColor))) { Colspan = 7, Rowspan = 2 };
                datatableH.AddCell(cell);

                Phrase phrase47a = new Phrase();
                phrase47a.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontColor)));
                phrase47a.Add(new Chunk(" Your FBO ID # : ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                phrase47a.Add(new Chunk(FBONo, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase47a) { Colspan = 7, Rowspan = 2, Border = Rectangle.BOX, BackgroundColor = fontColor, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                cell.SetVerticalAlignment("center");
                datatableH.AddCell(cell);

                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, fontColor))) { Colspan = 7, Rowspan = 1 };
                datatableH.AddCell(cell);

                // The date is read again rather than reusing todaydate. It normally prints the
                // same value.
                string todaydate1 = DateTime.Now.ToString("dd-MM-yyyy");
                Phrase phrase5 = new Phrase();
                phrase5.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase5.Add(new Chunk("Date of Joining: ", FontFactory.GetFont("Tahoma", 8, Font.BOLD, lColor)));
                cell = new Cell(phrase5) { Colspan = 4, Rowspan = 2, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("Right");
                cell.SetVerticalAlignment("center"); datatableH.AddCell(cell);

                Phrase phrase51 = new Phrase();
                phrase51.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 14, Font.BOLD, fontWhiteColor)));
                phrase51.Add(new Chunk(todaydate1, FontFactory.GetFont("Tahoma", 8, Font.NORMAL, lColor)));
                cell = new Cell(phrase51) { Colspan = 3, Rowspan = 2, Border = Rectangle.BOX, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetHorizontalAlignment("left");
                cell.SetVerticalAlignment("center");
                datatableH.AddCell(cell);
                cell = new Cell(new Chunk(" ", FontFactory.GetFont("Tahoma", 8, Font.NORMAL, fontColor))) { Colspan = 7, Rowspan = 1 };
                datatableH.AddCell(cell);


                // The third image is the tallest at 470 by 650 points. That uses most of the A4
                // height of 842 points, which is reduced further by the 10-point top and bottom
                // margins.
                Image jpg2d = Image.GetInstance(Regpdfimageslocation + "pdftandc7.jpg");
                jpg2d.ScaleAbsolute(470f, 650f);   
                Cell celljpg2d = new Cell(new Chunk(jpg2d, 0, 0)) { Colspan = 25, Rowspan = 8 };
                datatableH.AddCell(celljpg2d);

                BlankLine(ref datatableH);
                // A second stamp in the same format as the first follows the last image. Only the
                // spacing around ")" and " DTS :" differs.
                string todaydateandtime2 = DateTime.Now.ToString("dd-MM-yyyy:HH:mm:ss");
                Phrase phrase48 = new Phrase();
                phrase48.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 6, Font.BOLD, fontWhiteColor)));
                phrase48.Add(new Chunk(" IP :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase48.Add(new Chunk(IpAddress + ",", FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase48.Add(new Chunk("|", FontFactory.GetFont("Tahoma", 6, Font.BOLD, fontWhiteColor)));
                phrase48.Add(new Chunk("(", FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase48.Add(new Chunk(" Latitude :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase48.Add(new Chunk(Latitude, FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase48.Add(new Chunk(" longitude :", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase48.Add(new Chunk(Longitude + ")", FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                phrase48.Add(new Chunk(" DTS : ", FontFactory.GetFont("Tahoma", 6, Font.BOLD, lColor)));
                phrase48.Add(new Chunk(todaydateandtime2, FontFactory.GetFont("Tahoma", 6, Font.NORMAL, lColor)));
                cell = new Cell(phrase48) { Colspan = 25, BorderColor = fontColor, UseAscender = true, UseDescender = true, VerticalAlignment = Element.ALIGN_MIDDLE };
                cell.SetVerticalAlignment("Right"); cell.SetHorizontalAlignment("Right"); datatableH.AddCell(cell);
                BlankLine(ref datatableH);


                // The whole layout reaches the document only through this single Add, after every
                // cell is in place.
                doc.Add(datatableH);
                // Close finishes writing the PDF. The bytes must be read after this point, because
                // reading them earlier would give an incomplete file.
                doc.Close();
                // ToArray copies everything written so far into a new array, and it still works
                // once the stream has been closed.
                byte[] pdfBytes = memoryStream.ToArray();
                memoryStream.Close();

                // The mail goes to the applicant's Email argument, which is used as given here and
                // not HTML-encoded. The body is the substituted template text in str.
                EmailData emailData = new EmailData();
                emailData.To = Email;
                emailData.Subject = "NEW FBO WELCOME EMAIL - JOINING THROUGH APP";
                emailData.MailBody = str;
                // The SMTP settings are fetched on every call and passed, together with the email
                // data and the PDF bytes, to the send helper. If sending throws, the action never
                // reaches Ok.
                SMTPSettings settings = SetSMTPAloeSettingsOnlyForRegi();

                SendMail_SOLSANIXAppRegi(settings, emailData, pdfBytes);

            }
    

            // The response is 200 OK carrying the substituted template body. It may be empty or
            // null as described above, and the PDF bytes are not part of the response.
            return Ok(str);
        }



    }
}
