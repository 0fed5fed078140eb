/*
 * Runs once over MVC's application model before routes are built. Only application-service
 * controllers are touched, so ordinary controllers keep duplicate action names.
 */
using System.Linq;
using Abp.Application.Services;
using Abp.Extensions;
using Microsoft.AspNetCore.Mvc.ApplicationModels;

namespace GartaRix.Web
{
    /// <summary>
    /// 功能:重载方法的动态接口
    /// 描述:ABP 为应用服务的每个公开方法生成 api/services/app/&lt;服务&gt;/&lt;方法名&gt;，同名重载得到同一地址和谓词，调用时路由不明确（500）。
    /// 同名方法中参数最少的保留原名，其余改名为 &lt;方法名&gt;By&lt;参数1&gt;And&lt;参数2&gt;…，
    /// 如 QueryAppService.GetCampStateSelectStr(params string[] states) → GET api/services/app/query/GetCampStateSelectStrByStates?states=1&amp;states=9
    /// </summary>
    public class OverloadActionNameConvention : IApplicationModelConvention
    {
        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers.Where(c => typeof(IApplicationService).IsAssignableFrom(c.ControllerType)))
            {
                foreach (var overloads in controller.Actions.GroupBy(a => a.ActionName).Where(g => g.Count() > 1))
                {
                    // OrderBy is stable, so when parameter counts are equal, the first action in
                    // the model's order keeps the name. Example: Get() and Get(int id, string
                    // name) leave Get and produce GetByIdAndName.
                    foreach (var action in overloads.OrderBy(a => a.Parameters.Count).Skip(1))
                    {
                        var oldName = action.ActionName;
                        action.ActionName = oldName + "By" + string.Join("And", action.Parameters.Select(p => p.ParameterName.ToPascalCase()));
                        // Only attribute routes ending in /oldName are rewritten. The old name is
                        // cut off by length and the new name appended, so the route prefix is
                        // kept.
                        foreach (var route in action.Selectors.Select(s => s.AttributeRouteModel).Where(r => r?.Template != null && r.Template.EndsWith("/" + oldName)))
                        {
                            route.Template = route.Template.Substring(0, route.Template.Length - oldName.Length) + action.ActionName;
                        }
                    }
                }
            }
        }
    }
}
