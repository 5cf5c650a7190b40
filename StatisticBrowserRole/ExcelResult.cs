/*
 * An MVC result that sends a report string as an Excel attachment. The content type and UTF-8
 * encoding are set before the text is written, and the file name is quoted in Content-Disposition
 * so names with spaces stay whole.
 */
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace StatisticBrowserRole
{
    /// <summary>
    /// A download of an Excel (SpreadsheetML) report under the given file name.
    /// </summary>
    public class ExcelResult : ActionResult
    {
        private readonly string fileName;
        private readonly string report;

        public ExcelResult(string fileName, string report)
        {
            this.fileName = fileName;
            this.report = report;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;
            response.ContentType = "application/vnd.ms-excel";
            response.ContentEncoding = Encoding.UTF8;
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            response.Write(report);
        }
    }
}
