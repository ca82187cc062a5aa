// Stand-in for the Telerik Extensions for ASP.NET MVC library (Telerik.Web.Mvc), which no registry
// serves: only the members that the site calls, written from those callers.
using System.Collections;
using System.Linq;
using System.Web.Mvc;

namespace Telerik.Web.Mvc.UI
{
    public enum GridEditMode { InLine, InForm, PopUp }

    public enum GridButtonType { Text, Image, ImageAndText, BareImage }
}

namespace Telerik.Web.Mvc
{
    /// <summary>
    /// The rows a grid shows and their count.
    /// </summary>
    public class GridModel
    {
        public GridModel(IEnumerable data)
        {
            Data = data;
            Total = data == null ? 0 : data.Cast<object>().Count();
        }

        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    /// <summary>
    /// Answers an Ajax request whose view's model is a GridModel with the JSON of its data and
    /// total; every other result is left alone.
    /// </summary>
    public class GridActionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            var view = filterContext.Result as ViewResultBase;
            var model = view == null ? null : view.ViewData.Model as GridModel;
            if (model != null && filterContext.HttpContext.Request.IsAjaxRequest())
            {
                filterContext.Result = new JsonResult { Data = new { data = model.Data, total = model.Total } };
            }
        }
    }
}

namespace Telerik.Web.Mvc.Extensions
{
    public static class StringExtensions
    {
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
