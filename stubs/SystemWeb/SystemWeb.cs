// Stand-in for System.Web.Mvc / System.Web.WebPages (ASP.NET MVC 5): the members the code uses, on ABP and ASP.NET Core.
using Abp.Authorization;

namespace System.Web.Mvc
{
    public class SelectListItem
    {
        public string Text { get; set; }

        public string Value { get; set; }

        public bool Selected { get; set; }
    }

    /// <summary>
    /// Honoured as ABP's allow-anonymous (AuthorizationHelper) and as ASP.NET Core's (endpoint metadata).
    /// </summary>
    public class AllowAnonymousAttribute : AbpAllowAnonymousAttribute, Microsoft.AspNetCore.Authorization.IAllowAnonymous
    {
    }
}

namespace System.Web.WebPages
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
