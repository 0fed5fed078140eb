/*
 * Builds one statistics snapshot covering login activity, training camps and in-progress camp
 * groups from repository count queries. Statistic first counts successful logins and active
 * groups. It then raises the figures so that today's logins ≥ online ≥ playing, and counts camps
 * and non-draft groups. Finally it lists in-progress groups, and MapPlayingCampDto gives each a
 * display link based on WebRootUrl, which is read once per service instance.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Abp.Auditing;
using Abp.Domain.Repositories;
using IwbZero.Authorization.Base.Users;
using IwbZero.ToolCommon.StringModel;
using GartaRix.Configuration;
using GartaRix.TrainingCamp;
using WeEngine.Statistic;

namespace GartaRix.BaseSystem.ExQuery
{
    /// <summary>
    /// Callers need not be logged in, and calls to this service are not written to the audit log.
    /// </summary>
    [AllowAnonymous]
    [DisableAuditing]
    public class ExQueryAppService : IwbAppServiceBase, IExQueryAppService
    {
        protected IRepository<UserLoginAttempt, long> _userLoginRepository { get; }
        protected IRepository<CampInfo, string> _campRepository { get; }
        protected IRepository<CampGroupInfo, string> _campGroupRepository { get; }

        /// <summary>
        /// Comes from the WebRootUrl app setting passed through Ew, or a fixed fallback when the
        /// setting is absent; display links are built on it.
        /// </summary>
        private readonly string WebRootUrl = System.Configuration.ConfigurationManager.AppSettings["WebRootUrl"]?.Ew(@"/") ?? "Http://training.example:5027/";

        public ExQueryAppService(IRepository<UserLoginAttempt, long> userLoginRepository, IRepository<CampInfo, string> campRepository, IRepository<CampGroupInfo, string> campGroupRepository) : base(null)
        {
            _userLoginRepository = userLoginRepository;
            _campRepository = campRepository;
            _campGroupRepository = campGroupRepository;
        }

        public async Task<StatisticDto> Statistic()
        {
            // Cut-off two hours back: the Online figure counts successful logins made since this
            // moment.
            var date = DateTime.Now.AddHours(-2);
            var today = DateTime.Today;

            // All three login figures count only attempts whose Result is Success.
            var userInfo = new StatisticUserDto
            {
                TotalLogin = await _userLoginRepository.CountAsync(a => a.Result == AbpLoginResultType.Success), //总登录量
                TodayLogin = await _userLoginRepository.CountAsync(a => a.Result == AbpLoginResultType.Success && a.CreationTime >= today), //今日登录量
                Online = await _userLoginRepository.CountAsync(a => a.Result == AbpLoginResultType.Success && a.CreationTime >= date),//在线
                Playing = await _campGroupRepository.CountAsync(a => a.CampGroupState != CampGroupStateDefinition.New && a.CampGroupState != CampGroupStateDefinition.End && a.CampGroupState != CampGroupStateDefinition.Error),//训练中
            };

            // Online is raised to at least Playing, e.g. Online 3, Playing 7 gives 7.
            userInfo.Online = userInfo.Online < userInfo.Playing ? userInfo.Playing : userInfo.Online;
            // Runs after the Online adjustment, so TodayLogin ≥ Online ≥ Playing; with TodayLogin
            // 5 and the adjusted Online 7, TodayLogin becomes 7.
            userInfo.TodayLogin = userInfo.TodayLogin < userInfo.Online ? userInfo.Online : userInfo.TodayLogin;

            var campInfo = new StatisticCampDto
            {
                CampCount = await _campRepository.CountAsync(a => a.CampState != CampStateDefinition.New),//训练营数量
                PlayCount = await _campGroupRepository.CountAsync(a => a.CampGroupState != CampGroupStateDefinition.New), //已有项目数（不是草稿）
                TodayPlayCount = await _campGroupRepository.CountAsync(a => a.CampGroupState != CampGroupStateDefinition.New && a.CreationTime >= today), //已有项目数（不是草稿）
            };

            // Player totals are five per non-draft group, e.g. PlayCount 4 gives 20.
            campInfo.PlayerTotalCount = campInfo.PlayCount * 5;
            campInfo.TodayPlayerTotalCount = campInfo.TodayPlayCount * 5;

            // Keeps groups whose camp is in Audit or Run and whose own state is neither End nor
            // Error; Name joins camp and group names.
            var playingCamp = await _campGroupRepository.GetAllIncluding(a => a.CampInfo).Where(a =>
            a.CampInfo != null
            && (a.CampInfo.CampState == CampStateDefinition.Audit || a.CampInfo.CampState == CampStateDefinition.Run)
            && a.CampGroupState != CampGroupStateDefinition.End
            && a.CampGroupState != CampGroupStateDefinition.Error)
                .Select(a => new PlayingCampDto { No = a.Id, Name = a.CampInfo.Name + " - " + a.Name })
                .ToListAsync();
            // URLs are added in memory after ToListAsync, because the query provider cannot
            // translate a call to this private method.
            var PlayingInfo = playingCamp.Select(MapPlayingCampDto).ToList();

            return new StatisticDto { UserInfo = userInfo, CampInfo = campInfo, PlayingInfo = PlayingInfo };
        }
        /// <summary>
        /// Sets Url on the given instance and returns that same instance.
        /// </summary>
        private PlayingCampDto MapPlayingCampDto(PlayingCampDto dto)
        {
            dto.Url = WebRootUrl + "Exercise/display/" + dto.No;
            return dto;
        }
    }
}
