/*
 * SignalR hub that pushes drill updates to browser groups. A client calls Register to join the
 * group named by its key, and each Send method then invokes a client callback on the group or
 * groups named by no. No method here removes a connection from a group.
 */
using Abp.Dependency;
using IwbZero.ToolCommon.StringModel;
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GartaRix.Hubs
{
    /// <summary>
    /// 功能:Hub
    /// 描述:对客户端使用驼峰
    /// </summary>
    public class IwbHub : Hub, ITransientDependency
    {
        #region Groups

        public void Register(string name)
        {
            Groups.Add(Context.ConnectionId, name);
        }

        public void SendReload(string no, int type)
        {
            // no may list several group keys separated by commas, and each group gets the same
            // call; for "A,B", groups A and B both receive data "A,B".
            List<string> groups = no.Split(',').ToList();
            dynamic clients = Clients.Groups(groups);
            string json = JsonObjectHelper.Obj2String(new { data = no });
            // type picks the client callback. Values 1 to 6 are reload variants, 20 and 21 show or
            // hide the round score, and any other value sends nothing.
            switch (type)
            {
                case 1:
                    clients.getReloadAll(json);
                    break;
                case 2:
                    clients.getReloadStu(json);
                    break;
                case 3:
                    clients.getReloadLeader(json);
                    break;
                case 4:
                    clients.getReloadPublic(json);
                    break;
                case 5:
                    clients.getReloadSpec(json);
                    break;
                case 6:
                    clients.getReloadPlay(json);
                    break;
                case 20:
                    clients.getShowTotalRoundScore(json, true); //显示
                    break;
                case 21:
                    clients.getShowTotalRoundScore(json, false); //不显示
                    break;
            }
        }

        /// <summary>
        /// rate and date are forwarded as an object, not as a JSON string.
        /// </summary>
        public void SendRefreshCurrentTime(string no, decimal rate = 1, DateTime? date = null)
        {
            Clients.Group(no).getRefreshCurrentTime(new { camp = no, rate, date });
        }

        public void SendRefreshDownTime(string no, decimal rate = 1, int minute = 15)
        {
            Clients.Group(no).getRefreshDownTime(new { camp = no, rate, minute });
        }

        public void SendEffectCmd(string no, string effect)
        {
            Clients.Group(no).getEffectCmd(new { camp = no, effect });
        }

        public void SendOperationLog(string no, string role, string word)
        {
            // The payload is serialized first, so clients get JSON text.
            Clients.Group(no).getOperationLog(JsonObjectHelper.Obj2String(new { camp = no, role, word }));
        }
        #endregion Groups
    }
}
