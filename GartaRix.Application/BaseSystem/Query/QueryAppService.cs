/*
 * Read-only queries behind the training-camp screens: HTML option strings and select lists, group
 * role plans, scene details, scores, chart data, logs and text-to-speech files. Most methods read
 * one or two repositories and map rows to DTOs with ObjectMapper. Scene and run-state lookups go
 * through the shared CacheManager and the CacheMangerEx helpers, which take DataCenterUrl to fetch
 * package data. Scene info is cached under "{groupNo}-{scenePath}", and a copy goes under a "-end"
 * key once the scene has ended. Several group lookups call CheckErrors and return null when the
 * group id is not found.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net;
using System.Speech.Synthesis;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using IwbZero.AppServiceBase;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;
using GartaRix.BaseSystem.Query.Dto;
using GartaRix.BaseSystem.Users.Dto;
using GartaRix.BasicInfo.PhoneQuestion.Dto;
using GartaRix.BasicInfo.TrainingRoleGroup.Dto;
using GartaRix.Configuration;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp.Dto;
using static GartaRix.TrainingCamp.StepList;
using GartaRix.TrainingCampGroup.Dto;
using GartaRix.TrainingEval.Dto;
using WeEngine.ModelInfo;
using WeEngine.Packages;

namespace GartaRix.BaseSystem.Query
{
	/// <summary>
	/// Applied to the class, so no method here is audited; the method-level DisableAuditing
	/// attributes repeat the same setting.
	/// </summary>
	[DisableAuditing]
	public class QueryAppService : IwbAppServiceBase,IQueryAppService
	{

		#region #构造函数

		public QueryAppService(
			IRepository<Authorization.Users.User, long> userRepository
			, IRepository<TrainingCamp.CampInfo, string> campRepository
			, IRepository<TrainingCamp.CampGroupInfo, string> groupRepository
			, IRepository<TrainingCamp.CampRelateGroupRoleInfo> cgrRepository
			, IRepository<BasicInfo.TrainingGroupRelateRoleInfo> grrRepository
			, IRepository<TrainingCamp.GroupRoleInfo> groupRoleRepository
			, IRepository<BasicInfo.TrainingRoleInfo, string> roleRepository
			, IRepository<TrainingCamp.GroupLogInfo> glRepository
			, IRepository<TrainingCamp.CampSceneMapInfo> sceneMapRepository
			, IRepository<BaseInfo.SysAttachFile> attachRepository
			, IRepository<TrainingCamp.GroupScoreInfo> gsRepository
			, IRepository<BasicInfo.PortraitRemarkInfo> prRepository
			, IRepository<BasicInfo.PhoneAnswerInfo> answerRepository
			, IRepository<BasicInfo.StudentHelpInfo, string> stuHelpRepository
			, IRepository<TrainingCamp.CampHelpInfo> campHelpRepository
			, IRepository<BasicInfo.PhoneQuestionInfo, string> questionRepository


			) : base()
		{
			// Each injected repository is kept in a get-only property, so the set of repositories
			// is fixed for the life of the instance.
			UserRepository = userRepository;
			CampRepository = campRepository;
			GroupRepository = groupRepository;
			CgrRepository = cgrRepository;
			GrrRepository = grrRepository;
			GroupRoleRepository = groupRoleRepository;
			RoleRepository = roleRepository;
			GlRepository = glRepository;
			SceneMapRepository = sceneMapRepository;
			AttachRepository = attachRepository;
			GsRepository = gsRepository;
			PrRepository = prRepository;
			AnswerRepository = answerRepository;
			StuHelpRepository = stuHelpRepository;
			CampHelpRepository = campHelpRepository;
			QuestionRepository = questionRepository;
		}

		#endregion

		/// <summary>
		/// 数据中心地址
		/// </summary>
		private string DataCenterUrl => StringHelper.Ew(SettingManager.GetSettingValue("WEDATACENTERIP"), "/");

		#region #仓储实例
		/// <summary>
		/// 培训营仓储
		/// </summary>
		protected IRepository<TrainingCamp.CampInfo, string> CampRepository { get; }

		/// <summary>
		/// Discussion groups of a camp; a group's Id is the "no" passed to most group methods, and
		/// CampNo links it to its camp.
		/// </summary>
		protected IRepository<TrainingCamp.CampGroupInfo, string> GroupRepository { get; }

		/// <summary>
		/// Links a camp (CampNo) to the role groups it uses; GetCampRoleGroupInfos reads it.
		/// </summary>
		protected IRepository<TrainingCamp.CampRelateGroupRoleInfo> CgrRepository { get; }

		/// <summary>
		/// Links a role group (RoleGroupNo) to its training roles (TrainRoleNo), with
		/// TrainingRoleInfo and RoleGroupInfo as navigation properties.
		/// </summary>
		protected IRepository<BasicInfo.TrainingGroupRelateRoleInfo> GrrRepository { get; }

		/// <summary>
		/// One record per group, found by GroupNo, holding comma-separated RoleNames, RoleGroupNos
		/// and CustomRoles.
		/// </summary>
		protected IRepository<TrainingCamp.GroupRoleInfo> GroupRoleRepository { get; }

		/// <summary>
		/// Per-round score rows of a group, ordered by RoundIndex in the score queries.
		/// </summary>
		protected IRepository<TrainingCamp.GroupScoreInfo> GsRepository { get; }


		/// <summary>
		/// Group log table shared by scene-operation, system, step and phone-question queries,
		/// which tell entries apart by LogType and LogCommand.
		/// </summary>
		protected IRepository<TrainingCamp.GroupLogInfo> GlRepository { get; }

		protected IRepository<BasicInfo.TrainingRoleInfo, string> RoleRepository { get; }

		protected IRepository<Authorization.Users.User, long> UserRepository { get; }


		/// <summary>
		/// Held for the class but not read by any method shown here.
		/// </summary>
		protected IRepository<BasicInfo.PortraitRemarkInfo> PrRepository { get; }
		public IRepository<BasicInfo.PhoneQuestionInfo, string> QuestionRepository { get; }
		public IRepository<BasicInfo.PhoneAnswerInfo> AnswerRepository { get; }
		public IRepository<BasicInfo.StudentHelpInfo, string> StuHelpRepository { get; }
		public IRepository<TrainingCamp.CampHelpInfo> CampHelpRepository { get; }

		/// <summary>
		/// Scene-to-attachment mappings, passed with AttachRepository to
		/// CacheMangerEx.GetSceneAttaches.
		/// </summary>
		protected IRepository<TrainingCamp.CampSceneMapInfo> SceneMapRepository { get; }

		/// <summary>
		/// 文件仓储
		/// </summary>
		protected IRepository<BaseInfo.SysAttachFile> AttachRepository { get; }

		#endregion

		/// <summary>
		/// 获取培训营加载步骤状态下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<List<SelectListItem>> GetCampStateSelectList()
		{
			// The list's content comes entirely from StatesManager for the "Camp" / "State" pair.
			return await StatesManager.GetSelectListAsync("Camp", "State");
		}

		/// <summary>
		/// 获取培训营加载步骤状态下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetCampStateSelectStr()
		{
			// The manager returns bare option tags; a selected placeholder with an empty value is
			// put in front so no state is chosen by default.
			var str = await StatesManager.GetSelectListStrAsync("Camp","State");
			str = "<option  value=\"\" selected >请选择培训营状态.</option>" + str;
			return str;
		}

		/// <summary>
		/// 获取指定的培训营状态下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetCampStateSelectStr(params string[] states)
		{
			// Only states whose CodeValue is in the given array are kept, so an empty array yields
			// just the placeholder; calling with no arguments binds to the parameterless overload,
			// which lists every state.
			var str = await StatesManager.GetSelectListStrAsync("Camp", "State",a=> states.Contains(a.CodeValue));
			str = "<option  value=\"\" selected >请选择培训营状态.</option>" + str;
			return str;
		}

		/// <summary>
		/// 获取研讨分组状态下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<List<SelectListItem>> GetCampGroupStateSelectList()
		{
			// Same source as the string version below, but as SelectListItem objects with no
			// placeholder added.
			return await StatesManager.GetSelectListAsync("CampGroup", "State");
		}

		/// <summary>
		/// 获取研讨分组状态下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetCampGroupStateSelectStr()
		{
			// Unlike the camp version, no placeholder option is put in front here.
			return await StatesManager.GetSelectListStrAsync("CampGroup", "State");
		}


		/// <summary>
		/// 获取课堂助手下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetStuHelpSelectStr()
		{
			var str = "";
			// Only Id and HelpName are projected, so the query does not load the other columns.
			var questions = await StuHelpRepository.GetAll().Select(a =>
					new
					{
						Id = a.Id,
						HelpName = a.HelpName
					}).ToListAsync();
			foreach (var a in questions)
			{
				// Both value and text are HTML-encoded, so ids or names holding quotes or angle
				// brackets cannot break the option markup.
				str = str + "<option  value=\"" + WebUtility.HtmlEncode(a.Id) + "\">" + WebUtility.HtmlEncode(a.HelpName) + "</option>";
			}
			return str;
		}

		/// <summary>
		/// 获取课堂助手内容下拉列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetStuHelpContentSelectStrByCamp(string no)
		{
			var str = "";
			// Starts from the camp link rows and projects the linked help record, so only helpers
			// attached to camp "no" appear.
			var questions = await CampHelpRepository.GetAllIncluding(a=>a.HelpInfo).Where(a=>a.CampNo==no).Select(a =>
					new
					{
						Id = a.HelpInfo.Id,
						HelpName = a.HelpInfo.HelpName,
						HelpContent = a.HelpInfo.HelpContent
					}).ToListAsync();
			foreach (var a in questions)
			{
				// The option text is HelpContent, not HelpName as in GetStuHelpSelectStr, while
				// the value is still the help Id.
				str = str + "<option value=\"" + WebUtility.HtmlEncode(a.Id) + "\">" + WebUtility.HtmlEncode(a.HelpContent) + "</option>";
			}
			return str;
		}

		/// <summary>
		/// 培训营下拉列表
		/// </summary>
		/// <param name="states"></param>
		/// <returns></returns>
		public async Task<string> GetCampSelectStr(params int[] states)
		{
			// Camps are kept when CampState is in the array; with no states given the result is
			// only the placeholder.
			var infos = await CampRepository.GetAllListAsync(a=> states.Contains(a.CampState));
			var str = "<option  value=\"\" selected >请选择演练培训营...</option>";
			foreach (var a in infos)
			{
				str = str + "<option  value=\"" + WebUtility.HtmlEncode(a.Id) + "\"  >" + WebUtility.HtmlEncode(a.Name) + "</option>";
			}
			return str;
		}


		/// <summary>
		/// 培训营分组下拉列表
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<string> GetCampGroupSelectStr(string no)
		{
			// Groups belonging to camp "no", listed in the order the repository returns them.
			var groups = await GroupRepository.GetAllListAsync(a => a.CampNo == no);
			var str = "<option  value=\"\" selected >请选择培训营分组...</option>";
			foreach (var a in groups)
			{
				str = str + "<option  value=\"" + WebUtility.HtmlEncode(a.Id) + "\"  >" + WebUtility.HtmlEncode(a.Name) + "</option>";
			}
			return str;
		}

		/// <summary>
		/// 分组角色下拉列表
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<string> GetGroupRoleSelectStr(string no)
		{
			var roles = new List<string>();
			// Only the first matching record is used; when there is none, or RoleNames is null,
			// the list stays empty and only the placeholder is returned.
			var getRoles = await GroupRoleRepository.FirstOrDefaultAsync(a=>a.GroupNo==no);
			if (getRoles != null)
			{
				// Example: RoleNames "A,B" gives two options whose value and text are both the
				// role name.
				roles = getRoles.RoleNames?.Split(',').ToList() ?? new List<string>();
			}
			var str = "<option  value=\"\" selected >请选择角色...</option>";
			foreach (var a in roles)
			{
				str = str + "<option  value=\"" + WebUtility.HtmlEncode(a) + "\"  >" + WebUtility.HtmlEncode(a) + "</option>";
			}
			return str;
		}


		/// <summary>
		/// 获取电话提问问题列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetQuestionsSelectStr()
		{
		
			// Every question is loaded; the Content goes into the option's title attribute and the
			// Name is shown as text.
			var questions = await QuestionRepository.GetAllListAsync();
			var str = "<option  value=\"\" selected >请选择电话提问...</option>";
			foreach (var a in questions)
			{
				str = str + "<option  value=\"" + WebUtility.HtmlEncode(a.Id) + "\" title=\"" + WebUtility.HtmlEncode(a.Content) + "\" >" + WebUtility.HtmlEncode(a.Name) + "</option>";
			}
			return str;
		}
		/// <summary>
		/// 获取问题类型列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetQuestionTypeSelectStr()
		{
			// Same pattern as the camp state list: StatesManager options with a placeholder put in
			// front.
			var str = await StatesManager .GetSelectListStrAsync("PhoneQuestion", "Type");
			str = "<option  value=\"\" selected >请选择问题类型...</option>" + str;
			return str;
		}

		/// <summary>
		/// 获取答案类型列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetAnswerTypeSelectStr()
		{
			var str = await StatesManager.GetSelectListStrAsync("PhoneAnswer", "Type");
			str = "<option  value=\"\" selected >请选择答案类型...</option>" + str;
			return str;
		}

		/// <summary>
		/// 获取信息类型列表
		/// </summary>
		/// <returns></returns>
		public async Task<string> GetPortraitRemarkTypeSelectStr()
		{
			var str = await StatesManager.GetSelectListStrAsync("PortraitRemark", "Type");
			str = "<option  value=\"\" selected >请选择信息类型...</option>" + str;
			return str;
		}


		/// <summary>
		/// 获取可用用户下拉列表
		/// </summary>
		/// <returns></returns>
		[AbpAuthorize]
		[DisableAuditing]
		public async Task<List<SelectListItem>> GetUserSelectList()
		{
			// Every user row is listed, with no IsActive filter, unlike QueryUsers.
			var users = await UserRepository.GetAllListAsync();
			var list = new List<SelectListItem>();
			// The placeholder comes first with an empty Value and Selected set, so a form post
			// with nothing chosen sends an empty string.
			list.Add(new SelectListItem
			{
				Text = "请选择用户...",
				Value = "",
				Selected = true
			});
			foreach (var a in users)
			{
				list.Add(new SelectListItem
				{
					Value = a.Id.ToString(),
					Text = a.Name
				});
			}
			return list;
		}


		/// <summary>
		/// 获取可用用户下拉列表字符
		/// </summary>
		/// <returns></returns>
		[AbpAuthorize]
		[DisableAuditing]
		public async Task<string> GetUserSelectStr()
		{
			var users = await UserRepository.GetAllListAsync();
			var str = "<option  value=\"\" selected >请选择用户...</option>";
			foreach (var a in users)
			{
				// The numeric Id needs no encoding; the name is HTML-encoded.
				str += $"<option  value=\"{a.Id}\"  >{WebUtility.HtmlEncode(a.Name)}</option>";
			}
			return str;
		}

		/// <summary>
		/// 分页查询可用用户列表
		/// </summary>
		/// <returns></returns>
		[AbpAuthorize]
		[DisableAuditing]
		public async Task<PagedResultDto<UserDto>> QueryUsers(IwbPagedRequestDto input)
		{
			// Only active users are paged; ApplyFilter then narrows the query using the request.
			var query = UserRepository.GetAll().Where(a=>a.IsActive);

			query = ApplyFilter(query, input);

			// The total is counted after filtering but before Skip/Take, so it reflects every
			// matching user and not just the page.
			var totalCount = await query.CountAsync();

			// A fixed order by Id keeps paging stable; e.g. SkipCount 20 with MaxResultCount 10
			// returns rows 21 to 30 of that order.
			query = query.OrderBy(a => a.Id);
			query = query.Skip(input.SkipCount).Take(input.MaxResultCount);
			var list = await query.ToListAsync();

			return new PagedResultDto<UserDto>(totalCount, ObjectMapper.Map<List<UserDto>>(list));
		}


		/// <summary>
		/// 获取培训营研讨分组列表
		/// </summary>
		/// <returns></returns>
		[DisableAuditing]
		public async Task<List<CampGroupDto>> GetCampGroups(string no)
		{
			// Here "no" is a camp number, and every group of that camp is mapped to CampGroupDto.
			var list = await GroupRepository.GetAllListAsync(a=> a.CampNo == no);

			return ObjectMapper.Map<List<CampGroupDto>>(list);
		}

		/// <summary>
		/// 获取课堂的角色
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<TrainingRoleGroupDto>> GetCampRoleGroupInfos(string no)
		{
			// Loads the role groups linked to camp "no"; each one is then filled with its roles in
			// the loop.
			var getTrgs =await CgrRepository.GetAllIncluding(a=>a.TrainingRoleGroupInfo).Where(a => a.CampNo == no).Select(a=>a.TrainingRoleGroupInfo).ToListAsync();
			var trgs = new List<TrainingRoleGroupDto>();
			foreach (var trg in getTrgs)
			{
				var trgDto = ObjectMapper.Map<TrainingRoleGroupDto>(trg);
				// The query is not run here; the two Select calls below each run it separately
				// against the database.
				var roleInfo = GrrRepository.GetAllIncluding(a => a.TrainingRoleInfo)
						.Where(a => a.RoleGroupNo == trgDto.Id);
				trgDto.RoleNos = roleInfo.Select(a => a.TrainRoleNo).ToList();
				// Example: roles "Leader" and "Press" give RoleNames "Leader,Press", in the same
				// order as RoleNos.
				trgDto.RoleNames = string.Join(",", roleInfo.Select(a => a.TrainingRoleInfo.RoleName).ToArray());
				trgs.Add(trgDto);
			}
			return trgs;
		}

		/// <summary>
		/// 获取问题库列表
		/// </summary>
		/// <returns></returns>
		public async Task<List<PhoneQuestionDto>> GetQuestions()
		{
			var infos = await QuestionRepository.GetAllListAsync();
			return ObjectMapper.Map<List<PhoneQuestionDto>>(infos);
		}
		/// <summary>
		/// 获取问题信息
		/// </summary>
		/// <returns></returns>
		public async Task<PhoneQuestionDto> GetQuestion(string no)
		{
			// Returns the mapped result of a null lookup when no question has this id.
			var info = await QuestionRepository.FirstOrDefaultAsync(a=>a.Id==no);
			return ObjectMapper.Map<PhoneQuestionDto>(info);
		}
		/// <summary>
		/// 获取问题信息
		/// </summary>
		/// <returns></returns>
		public async Task<PhoneQuestionDto> GetQuestionByLog(int no)
		{
			// The log's ExtendInfo1 holds the question id that is looked up next.
			var log = await GlRepository.FirstOrDefaultAsync(a=>a.Id==no);
			var info = await QuestionRepository.FirstOrDefaultAsync(a => a.Id == log.ExtendInfo1);
			return ObjectMapper.Map<PhoneQuestionDto>(info);
		}
		/// <summary>
		/// 获取电话提问日志编号
		/// </summary>
		/// <returns></returns>
		public async Task<List<int>> GetQuestionLogs(string no)
		{
			// Only ids of PhoneQuestion log entries of group "no" whose ExtendInfo4 is null or
			// empty are returned.
			return await GlRepository.GetAll().Where(a=>a.GroupNo==no && a.LogCommand == LogCommandDefinition.PhoneQuestion && string.IsNullOrEmpty(a.ExtendInfo4)).Select(a=>a.Id).ToListAsync();
		}

		/// <summary>
		/// 获取问题答案
		/// </summary>
		/// <returns></returns>
		public async Task<List<PhoneAnswerDto>> GetQuestionAnswers(string no)
		{
			// Answers are matched by QuestionNo, so an unknown question yields an empty list.
			var infos = await AnswerRepository.GetAllListAsync(a => a.QuestionNo == no);
			return ObjectMapper.Map<List<PhoneAnswerDto>>(infos);
		}


		/// <summary>
		/// 获取课堂助教列表
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<string>> GetStuHelpStrByCamp(string no)
		{
			// Returns only the help ids linked to camp "no", the same set
			// GetStuHelpContentSelectStrByCamp turns into options.
			return await CampHelpRepository.GetAllIncluding(a=>a.HelpInfo).Where(a => a.CampNo == no).Select(a => a.HelpInfo.Id).ToListAsync();
		}

		/// <summary>
		/// 预加载课堂数据包
		/// </summary>
		/// <returns></returns>
		[DisableAuditing]
		public async Task LoadCampPre(string no, int type)
		{
			// "no" is a group id; only the package number of its camp is projected.
			var camp = await GroupRepository.GetAllIncluding(a => a.CampInfo).Where(a => a.Id == no).Select(a => new CampDto() {PackageNo = a.CampInfo.PackageNo}).FirstOrDefaultAsync();
			if (camp != null)
			{
				// The package-detail load runs on a pool thread and is awaited before the optional
				// data-node load, so the two never overlap.
				await Task.Run(() =>
					{
						CacheMangerEx.GetPackageDetail(CacheManager, camp.PackageNo,DataCenterUrl);

					}
				);
				// A type of 0 warms only the package detail; any other value also warms the
				// package data node.
				if (type != 0)
				{
					await Task.Run(() =>
					{
						CacheMangerEx.GetPackageDataNode(CacheManager, camp.PackageNo, DataCenterUrl);
					}
					);
				}
			}
		}

		/// <summary>
		/// 获取研讨组角色列表
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<string>> GetGroupRoleInfos(string no)
		{
			var roles = new List<string>();
			// Same parsing as GetGroupRoleSelectStr, returning the names themselves; the
			// null-coalescing return makes the result never null.
			var groupRole = await GroupRoleRepository.FirstOrDefaultAsync(a => a.GroupNo == no);
			if (groupRole != null)
			{
				roles = groupRole.RoleNames?.Split(',').ToList();
			}
			return roles ?? new List<string>();
		}


		/// <summary>
		/// 获取研讨组角色方案
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<GroupRolePlanDto> GetGroupRolePlans(string no)
		{
			// Built once per group under "Plan-{no}" in "GroupInfoCache" and served from the cache
			// while that entry exists.
			return await CacheManager.GetCache("GroupInfoCache").GetAsync(
				$"Plan-{no}", async () =>
				{
					var entity = await GroupRoleRepository.FirstOrDefaultAsync(a => a.GroupNo == no);
					if (entity == null)
					{
						// With no role record the factory returns null, so callers must handle a
						// null plan.
						return null;
					}
					var plans = new List<RolePlanDto>();
					if (entity.RoleGroupNos != null)
					{
						// Each role-group number makes one plan, in the order listed; a group with
						// no role rows adds no plan.
						var nos = entity.RoleGroupNos.Split(',');
						foreach (var n in nos)
						{
							var rRoles =await GrrRepository.GetAllIncluding(a => a.TrainingRoleInfo, a => a.RoleGroupInfo)
								.Where(a => a.RoleGroupNo == n).ToListAsync();
							if (rRoles.Any())
							{
								// The group name is taken from the first row; all rows share the
								// same RoleGroupNo, so they share one group.
								var gName = rRoles[0].RoleGroupInfo.RoleGroupName;
								var rNames=rRoles.Select(a=>a.TrainingRoleInfo.RoleName).ToList();
								plans.Add(new RolePlanDto{Name = gName, RoleName=rNames});
							}
						}
					}
					// Custom roles are always added last as one extra plan; e.g. CustomRoles "X,Y"
					// gives a plan with two role names.
					if (entity.CustomRoles.IsNotEmpty())
					{
						plans.Add(new RolePlanDto
						{
							Name = "自定义角色",
							RoleName = entity.CustomRoles.Split(',').ToList()
						});
					}
					return new GroupRolePlanDto
					{
						GroupNo = no,
						Plans=plans
					};
				});
		}



		/// <summary>
		/// 获取课堂运行信息
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<PackageDataNode>> GetCampRunningInfos(string no)
		{
			// Collects the run state of every group in camp "no"; groups whose run info comes back
			// null are left out.
			var groupNos = await GroupRepository.GetAll().Where(a => a.CampNo == no).Select(a => a.Id).ToListAsync();
			var list = new List<PackageDataNode>();
			if (groupNos.Any())
			{
				foreach (var groupNo in groupNos)
				{
					var nodes = await CacheMangerEx.GetGroupRunningInfo(CacheManager, groupNo, GroupRepository);
					if (nodes != null)
					{
						list.Add(nodes);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// 获取研讨组运行信息
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<PackageDataNode> GetGroupRunningInfo(string no)
		{
			// A thin wrapper over the shared cache helper, which is given GroupRepository to look
			// up the group.
			return await CacheMangerEx.GetGroupRunningInfo(CacheManager, no, GroupRepository);
		}

		/// <summary>
		/// 获取当前轮次的角色沟通日志
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		[DisableAuditing]
		public async Task<List<GroupRoleLogDto>> GetCurrentSceneLog(string no)
		{
			// The group's current RoundIndex limits the logs to the current round.
			var group =await GroupRepository.FirstOrDefaultAsync(a=>a.Id==no);
			if (group == null)
			{
				CheckErrors("未查询编号为【" + no + "】到培训营！");
				return null;
			}
			// Scene-operation logs in states New, Submit or HasMatch are returned newest first,
			// with the four extend fields copied.
			return await GlRepository.GetAll()
					.Where(a => a.GroupNo == no
					            && a.LogType == LogTypeDefinition.SceneOperation
					            && a.RoundIndex == group.RoundIndex
					            && (a.LogState == LogStateDefinition.New || a.LogState == LogStateDefinition.Submit || a.LogState == LogStateDefinition.HasMatch))
					.OrderByDescending(a => a.Id)
					.Select(a =>
							new GroupRoleLogDto
							{
								Id = a.Id,
								GroupNo = no,
								Role = a.RoleName,
								Word = a.LogMessage,
								LogState = a.LogState,
								ExtendInfo1 = a.ExtendInfo1,
								ExtendInfo2 = a.ExtendInfo2,
								ExtendInfo3 = a.ExtendInfo3,
								ExtendInfo4 = a.ExtendInfo4
							})
					.ToListAsync();
		}

		/// <summary>
		/// 获取研讨组角色沟通话术等级日志
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<GroupRoleLogDto>> GetGroupLogs(string no)
		{
			// Used only as an existence check; the log query below filters by GroupNo alone.
			if (await GroupRepository.FirstOrDefaultAsync(a => a.Id == no) == null)
			{
				CheckErrors("未查询编号为【" + no + "】到培训营！");
				return null;
			}
			// Every scene-operation log of the group in any state, newest first, without the
			// extend fields.
			return await GlRepository.GetAll()
					.Where(a => a.GroupNo == no
					            && (a.LogType == LogTypeDefinition.SceneOperation))
					.OrderByDescending(a => a.Id)
					.Select(a =>
							new GroupRoleLogDto
							{
								Id = a.Id,
								GroupNo = no,
								Role = a.RoleName,
								Word = a.LogMessage,
								LogState = a.LogState
							})
					.ToListAsync();
		}

		/// <summary>
		/// 获取培训营日志
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<QueryLogDto>> GetCampLogs(string no)
		{
			// System logs of the whole camp, oldest first; a log with no group shows the name
			// "系统".
			return await GlRepository.GetAllIncluding(a => a.CampGroupInfo)
					.Where(a => a.CampNo == no
					            && (a.LogType == LogTypeDefinition.System))
					.OrderBy(a => a.Id)
					.Select(a =>
							new QueryLogDto
							{
								Name = a.CampGroupInfo != null ? a.CampGroupInfo.Name : "系统",
								Msg = a.LogCommand,
								Date = a.CreationTime
							})
					.ToListAsync();
		}

		/// <summary>
		/// 获取研讨组场景列表
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<SceneDto>> GetGroupScenes(string no)
		{
			// Same existence check as the other group methods before walking the cached run tree.
			if (await GroupRepository.FirstOrDefaultAsync(a => a.Id == no) == null)
			{
				CheckErrors("未查询编号为【" + no + "】到培训营！");
				return null;
			}
			var list = new List<SceneDto>();
			var nodes = await CacheMangerEx.GetGroupRunningInfo(CacheManager, no, GroupRepository);
			if (nodes != null)
			{
				// The walk goes round → block → flow → flow node, keeping only started nodes at
				// each level, each level sorted by Id; null children count as empty.
				foreach (var round in (nodes.Children ?? new List<RoundDataNode>()).Where(a => a.IsStart).OrderBy(a => a.Id))
				{
					foreach (var block in (round.Children ?? new List<BlockDataNode>()).Where(a => a.IsStart).OrderBy(a => a.Id))
					{
						foreach (var flow in (block.Children ?? new List<FlowDataNode>()).Where(a => a.IsStart).OrderBy(a => a.Id))
						{
							foreach (var flowNode in (flow.Children ?? new List<FlowNodeDataNode>()).Where(a => a.IsStart).OrderBy(a => a.Id))
							{
								list = await GetSceneFromNode(list, flowNode, no);
							}
						}
					}
				}
			}
			if (list.Any())
			{
				// OrderByDescending on a bool puts ended scenes first, and because LINQ ordering
				// is stable, each half keeps its walk order.
				list = list.OrderByDescending(a=>a.HasEnd).ToList();
			}
			return list;
		}

		/// <summary>
		/// 递归获取流程节点下的场景
		/// </summary>
		/// <param name="list"></param>
		/// <param name="node"></param>
		/// <param name="groupNo"></param>
		/// <returns></returns>
		async Task<List<SceneDto>> GetSceneFromNode(List<SceneDto> list,FlowNodeDataNode node,string groupNo)
		{
			// Every scene of this node is resolved through GetGroupSceneInfo; scenes it cannot
			// resolve are dropped.
			if (node.SceneNodes != null)
			{
				foreach (var scene in node.SceneNodes)
				{
					var info =await GetGroupSceneInfo(groupNo, scene.Path);
					if (info != null)
					{
						// HasEnd is copied from the run node and overwrites the value on the
						// returned SceneDto.
						info.HasEnd = scene.IsEnd;
						list.Add(info);
					}
				}
			}
			// Only the first started child is followed, so the recursion goes down one chain and
			// not every branch.
			var subNode = node.Children?.FirstOrDefault(a => a.IsStart);
			if (subNode!=null)
			{
				list = await GetSceneFromNode(list, subNode,groupNo);
			}
			return list;
		}

		/// <summary>
		/// When the "-end" entry is absent, the normal entry is removed first, so GetGroupSceneInfo
		/// rebuilds it from current run state instead of returning a stale copy; ended scenes are
		/// read straight from the "-end" key.
		/// </summary>
		async Task<SceneDto> GetSceneInfo_Last(string no,string scenePath)
		{
			var data = CacheManager.GetCache("SceneInfoCache")
				.Get<string, SceneDto>($"{no}-{scenePath}-end",()=>null);
			if (data == null)
			{
				await CacheManager.GetCache("SceneInfoCache").RemoveAsync($"{no}-{scenePath}");
				data =await GetGroupSceneInfo(no, scenePath);
			}
			return data;
		}

		/// <summary>
		/// 获取研讨组场景信息
		/// </summary>
		/// <param name="no"></param>
		/// <param name="scenePath"></param>
		/// <returns></returns>
		[DisableAuditing]
		public async Task<SceneDto> GetGroupSceneInfo(string no,string scenePath)
		{
			// Only the camp number is projected; a null result means the group id does not exist.
			var groupCampNo =
				await GroupRepository.GetAll().Where(a => a.Id == no).Select(a => a.CampNo).FirstOrDefaultAsync();
			if (groupCampNo == null)
			{
				CheckErrors("未查询编号为【" + no + "】到培训营！");
				return null;
			}
			// The factory runs only when "{no}-{scenePath}" is not already in "SceneInfoCache".
			var sceneInfo = await CacheManager.GetCache("SceneInfoCache").GetAsync(
				no+"-"+scenePath, async () =>
				{
					SceneDto scene = null;
					try
					{
						//获取基础场景信息
						var script = await CacheMangerEx.GetCampPackageDetail(CacheManager, groupCampNo,DataCenterUrl,CampRepository);
						// The scene is picked by Path from the camp's package script; if none
						// matches, the factory returns null.
						var scene1 = script?.Scenes.FirstOrDefault(a => a.Path == scenePath);
						if (scene1 != null)
						{
							// The package scene is serialized and read back as a SceneDto, so the
							// fields added below go onto the DTO.
							scene = JsonObjectHelper.Str2Obj<SceneDto>(JsonObjectHelper.Obj2String(scene1));
							//获取运行场景信息
							var sceneRun = await GetRunScene(no, scene1);
							if (sceneRun != null)
							{
								scene.HasEnd = sceneRun.IsEnd;
								// Runtime variables are merged into the package's variables, with
								// the boolean argument passed as true.
								scene.Variables = scene.Variables.MergeHashtable(sceneRun.GetVariables(true), true);
							}

							//加入引导信息
							var gNos = scene1.GuideNos.IsNotEmpty() ? scene1.GuideNos.Split(',') : new string[0];
							var gs = (from gNo in gNos
									  let first = script.Guides?.FirstOrDefault(a => a.Id == gNo)
									  where first != null
									  select first).ToList();
							scene.GuideInfos = gs;
							//加入附件信息
							var attaches =await CacheMangerEx.GetSceneAttaches(CacheManager, groupCampNo, scene1.Id,SceneMapRepository,AttachRepository);
							scene.Attaches = attaches;
							script = null;
							scene1 = null;
						}
					}
					catch (Exception ex)
					{
						// Any failure is logged and the factory returns the scene as built so far,
						// which may be null or partly filled.
						LogHelper.LogError(this, ex);
					}
					return scene;
				});
			if (sceneInfo != null && sceneInfo.HasEnd)
			{
				// An ended scene is also stored under the "-end" key, which GetSceneInfo_Last
				// reads before rebuilding.
				await CacheManager.GetCache("SceneInfoCache").SetAsync(no + "-" + scenePath + "-end", sceneInfo);
			}
			return sceneInfo;
		}

		/// <summary>
		/// 获取已经执行的场景
		/// </summary>
		/// <param name="no"></param>
		/// <param name="scene"></param>
		/// <returns></returns>
		private async Task<SceneDataNode> GetRunScene(string no, SceneModel scene)
		{
			// Up to five attempts; each one reads the group's cached run info and looks up the
			// scene by Path.
			SceneDataNode sceneRun = null;
			int limitCount = 0;
			while (sceneRun == null && limitCount < 5)
			{
				var runCampInfo =await CacheMangerEx.GetGroupRunningInfo(CacheManager, no, GroupRepository);
				sceneRun = runCampInfo?.RunSceneInfos.FirstOrDefault(a => a.Path == scene.Path);
				limitCount += 1;
				// The delay after attempt n is 400 − 50n ms: 350, 300, 250, 200, 150, about 1.25 s
				// in all; the 50 ms floor is never reached within five attempts.
				int speed = 400 - limitCount * 50;
				speed = speed > 0 ? speed : 50;
				// The thread sleeps after every attempt, including one that found the scene.
				Thread.Sleep(speed);
			}
			return sceneRun;
		}



		/// <summary>
		/// 获取研讨组评分信息
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		[DisableAuditing]
		public async Task<GroupScoreDto> GetGroupScoreInfo(string no)
		{
			// After the existence check, the row with the highest RoundIndex is taken as the
			// group's current score.
			if (await GroupRepository.GetAll().Where(a => a.Id == no).FirstOrDefaultAsync() == null)
			{
				CheckErrors("未查询编号为【" + no + "】到培训营！");
				return null;
			}
			var score = await GsRepository.GetAll()
				.Where(a => a.GroupNo == no)
				.OrderByDescending(a=>a.RoundIndex)
				.FirstOrDefaultAsync();
			if (score == null)
			{
				return null;
			}

			return ObjectMapper.Map<GroupScoreDto>(score);
		}

		/// <summary>
		/// 获取研讨组各轮得分
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<QueryGroupScoreDto>> GetScoreInfo(string no)
		{
			// Every round of every group in camp "no", ordered by group and then round.
			return await GsRepository.GetAllIncluding(a=>a.CampGroupInfo, a => a.CampGroupInfo.CampInfo)
				.Where(a => a.CampNo == no)
				.OrderBy(a => a.GroupNo)
				.ThenBy(a => a.RoundIndex)
				.Select(a =>
					new QueryGroupScoreDto
					{
						GroupNo = a.GroupNo,
						GroupName = a.CampGroupInfo.Name,
						CampNo = a.CampNo,
						RoundIndex = a.RoundIndex,
						SystemScore = a.FinalTotalScore != 0 ? a.FinalTotalScore : a.SystemScore,
						TotalScore = a.CampGroupInfo.CampInfo.RoundScore,
						BehaviorTagScoreInfo = a.BehaviorTagScoreInfo
					}).ToListAsync();
		}

		/// <summary>
		/// 获取研讨组各轮得分(补全未评分轮次)
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<QueryGroupScoreDto>> GetScoreChart(string no)
		{
			// Same query as GetScoreInfo except for how the shown score is chosen.
			var infos = await GsRepository.GetAllIncluding(a => a.CampGroupInfo, a => a.CampGroupInfo.CampInfo)
				.Where(a => a.CampNo == no)
				.OrderBy(a => a.GroupNo)
				.ThenBy(a => a.RoundIndex)
				.Select(a =>
					new QueryGroupScoreDto
					{
						GroupNo = a.GroupNo,
						GroupName = a.CampGroupInfo.Name,
						CampNo = a.CampNo,
						RoundIndex = a.RoundIndex,
						SystemScore = a.FinalTotalScore > 0 ? a.FinalTotalScore : a.CorrectionScore > 0? a.CorrectionScore : a.SystemScore,
						TotalScore = a.CampGroupInfo.CampInfo.RoundScore,
						BehaviorTagScoreInfo=a.BehaviorTagScoreInfo
					}).ToListAsync();

			var infoList = infos.ToList();

			// The "is var" pattern always matches, so this just binds the camp's groups, with
			// their camp info, to "groups".
			if (await GroupRepository.GetAllIncluding(a => a.CampInfo)
				.Where(a => a.CampNo == no).ToListAsync() is var groups)
			{
				// Default per-tag JSON with nine tags, each holding a systemScore and a totalScore
				// of 10, used for filler rounds and rows with no tag data.
				var behaviorTagScoreInfo = "[{\"tagNo\":\"对媒体\",\"systemScore\":0,\"totalScore\":10}," +
				                           "{\"tagNo\":\"对上级\",\"systemScore\":0,\"totalScore\":10}," +
				                           "{\"tagNo\":\"对下级\",\"systemScore\":0,\"totalScore\":10}," +
				                           "{\"tagNo\":\"对相关单位\",\"systemScore\":0,\"totalScore\":10}," +
				                           "{\"tagNo\":\"决策力\",\"systemScore\":8,\"totalScore\":10}," +
				                           "{\"tagNo\":\"协调力\",\"systemScore\":8,\"totalScore\":10}," +
				                           "{\"tagNo\":\"研判力\",\"systemScore\":8,\"totalScore\":10}," +
				                           "{\"tagNo\":\"舆论引导力\",\"systemScore\":8,\"totalScore\":10}," +
				                           "{\"tagNo\":\"掌控力\",\"systemScore\":8,\"totalScore\":10}]";
				foreach (var group in groups)
				{
					// Rounds 1 to 3 are filled for every group; a missing round gets score 0 and
					// the camp's RoundScore as total, and rounds above 3 pass through untouched.
					for (var i = 1; i <= 3; i++)
					{
						var info = infoList.FirstOrDefault(a => a.GroupNo == group.Id && a.RoundIndex == i);
						if (info == null)
						{
							infoList.Add(new QueryGroupScoreDto
							{
								GroupNo = group.Id,
								GroupName = group.Name,
								CampNo = group.CampNo,
								RoundIndex = i,
								SystemScore = 0,
								TotalScore = group.CampInfo.RoundScore,
								BehaviorTagScoreInfo = behaviorTagScoreInfo
							});
						}
						else
						{
							if (info.BehaviorTagScoreInfo.IsEmpty())
							{
								info.BehaviorTagScoreInfo = behaviorTagScoreInfo;
							}
						}
					}
				}
			}

			// The sort is by group only and is stable, so filler rows follow existing ones; e.g. a
			// group with only round 2 comes out as rounds 2, 1, 3.
			return infoList.OrderBy(a => a.GroupNo).ToList();
		}


		/// <summary>
		/// 获取课堂日志图表
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<List<ChartLogDto>> GetCampLogChart(string no)
		{
			// Only GroupNo, GroupName and LogState of the camp's scene-operation logs are loaded
			// for counting in memory.
			var dtos = await GlRepository.GetAllIncluding(a => a.CampGroupInfo)
				.Where(a => a.CampNo == no
				            && (a.LogType == LogTypeDefinition.SceneOperation))
				.Select(a =>
					new GroupRoleLogDto
					{
						GroupNo = a.GroupNo,
						GroupName = a.CampGroupInfo.Name,
						LogState = a.LogState
					})
				.ToListAsync();
			// HasMatch and HasSendMatch count as matched, Send and Submit as not matched, and any
			// other state, such as New, counts as neither.
			var dtoList =
				dtos.GroupBy(a => a.GroupNo).Select(a => new ChartLogDto
				{
					GroupNo = a.Key,
					GroupName = a.FirstOrDefault()?.GroupName,
					Matched = a.Count(s => s.LogState == LogStateDefinition.HasMatch || s.LogState == LogStateDefinition.HasSendMatch),
					NotMatched = a.Count(s => s.LogState == LogStateDefinition.Send || s.LogState == LogStateDefinition.Submit)
				}).ToList();

			//添加未开始记录的小组
			var groups = await GroupRepository.GetAllListAsync(a => a.CampNo == no);
			// Groups with no scene logs still get a bar with both counts at zero.
			foreach (var group in groups)
			{
				if (dtoList.All(a => a.GroupNo != group.Id))
				{
					dtoList.Add(new ChartLogDto
					{
						GroupNo = group.Id,
						GroupName = group.Name,
						Matched = 0,
						NotMatched = 0
					});
				}
			}

			return dtoList.OrderBy(a => a.GroupNo).ToList();
		}


		/// <summary>
		/// 获取当前培训营步骤
		/// </summary>
		/// <param name="no"></param>
		/// <returns></returns>
		public async Task<StepInfo> GetCampStep(string no)
		{
			// The newest Step log by CreationTime holds the current step as JSON in LogMessage;
			// null when the camp has no step log.
			var log = await GlRepository.GetAll().Where(a => a.CampNo == no && a.LogCommand == LogCommandDefinition.Step).OrderByDescending(a => a.CreationTime).FirstOrDefaultAsync();
			return log == null ? null : JsonObjectHelper.Str2Obj<StepInfo>(log.LogMessage);
		}

		/// <summary>
		/// 朗读文本语音文件
		/// </summary>
		/// <param name="txt"></param>
		/// <returns></returns>
		public async Task<string> Voice(string txt, int? rate = null, int? vol = null)
		{
			// A millisecond timestamp plus a GUID keeps file names unique across calls made at the
			// same instant.
			string fileName = $"{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.wav";
			// The web-relative path comes from the SYSTEMDOWNLOADPATH setting; the same path is
			// created under the application's base directory.
			string path = "/" + await SettingManager.GetSettingValueAsync("SYSTEMDOWNLOADPATH")
				+ "/Voice";
			string fullPath = AppDomain.CurrentDomain.BaseDirectory + "/" + path;
			if (!Directory.Exists(fullPath))
			{
				Directory.CreateDirectory(fullPath);
			}
			// Synthesis runs on a pool thread and Task.WaitAll blocks until the wave file is
			// written, so the returned path points to a finished file.
			var task = Task.Run(() =>
			{
				using (var speech = new SpeechSynthesizer())
				{
					using (MemoryStream stream = new MemoryStream())
					{
						// Rate defaults to 0 and volume to 90; SpeechSynthesizer takes rates from
						// -10 to 10 and volumes from 0 to 100.
						speech.Rate = rate ?? 0;
						speech.Volume = vol ?? 90;
						// Output goes straight to the wave file; the MemoryStream is never written
						// to.
						speech.SetOutputToWaveFile(fullPath + "/" + fileName);
						var prompt = new Prompt(txt);
						speech.Speak(prompt);
						stream.Position = 0;
					}
				}
			});
			Task.WaitAll(task);
			// The returned value is the relative path, not the file-system path, so callers can
			// use it as a download URL.
			return path + "/" + fileName;
		}
	}
}
