/*
 * Bridges an MQTT message bus and SignalR pages for training-camp groups. Each incoming publish
 * goes to ReceivedHandler, which echoes it to the SignalR group named by ClientId. Messages that
 * are not on the client's own or heartbeat topic go on to ReceiveMsgHandler, which dispatches on
 * WeMessage.Type to handlers. Those handlers update group, score and log records through ABP
 * repositories, refresh caches and notify pages. Scene, guide, environment, common and
 * phone-question pushes go through per-group ScenePusher instances kept in a static map, and
 * PushMessage turns each push into a client call on a SignalR group. The MQTT client is static and
 * shared, and RegisterClient must set its options and handler before Subscribe runs; each send
 * re-registers first when the client reports NotValidate.
 */
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using uPLibrary.Networking.M2Mqtt.Messages;
using GartaRix.Configuration;
using GartaRix.Configuration.Cache;
using GartaRix.Hubs;
using GartaRix.TrainingCamp;
using WeEngine.Message;
using WeMessageService;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using WeEngine.CommonDto;
using IwbZero.ToolCommon;
using Newtonsoft.Json;
using WeEngine.ModelInfo;
using WeEngine.Packages;

namespace GartaRix.CommonManager.MqttClient
{
    /// <summary>
    /// Registered as an ABP singleton, but the MQTT client and the pusher map are static fields, so
    /// they are shared beyond any one instance.
    /// </summary>
    public class GartaRixMsgClientManager : ISingletonDependency
    {
        /// <summary>
        /// Stores the dependencies and resolves the SignalR hub context for IwbHub. The shared
        /// client is registered only when it is not already connected, so a later construction
        /// reuses a live connection.
        /// </summary>
        public GartaRixMsgClientManager(ISettingManager settingManager,
            IRepository<CampGroupInfo, string> groupRepository,
            IRepository<GroupScoreInfo> gsRepository,
            IRepository<CampInfo, string> campRepository,
            IUnitOfWorkManager unitOfWorkManager,
            ICacheManager cacheManager,
            IRepository<GroupLogInfo> glRepository,
            IRepository<CampSceneMapInfo> sceneMapRepository)
        {
            SettingManager = settingManager;
            GroupRepository = groupRepository;
            GsRepository = gsRepository;
            CampRepository = campRepository;
            UnitOfWorkManager = unitOfWorkManager;
            CacheManager = cacheManager;
            GlRepository = glRepository;
            SceneMapRepository = sceneMapRepository;
            CalrivexHubContext = GlobalHost.ConnectionManager.GetHubContext<IwbHub>();
            if (!Client.IsConnected)
                RegisterClient();
        }

        /// <summary>
        /// Both settings are read through SettingManager on each access. _url feeds the
        /// client-configuration lookup, and _engineUrl is the base of the running-info HTTP query.
        /// </summary>
        private string _url => SettingManager.GetSettingValue("WEDATACENTERIP");
        private string _engineUrl => SettingManager.GetSettingValue("WEENGINEIP");
        private IUnitOfWorkManager UnitOfWorkManager { get; }
        private ISettingManager SettingManager { get; }
        private ICacheManager CacheManager { get; }
        private IRepository<CampInfo, string> CampRepository { get; }
        private IRepository<CampSceneMapInfo> SceneMapRepository { get; }
        private IRepository<CampGroupInfo, string> GroupRepository { get; }
        private IRepository<GroupScoreInfo> GsRepository { get; }
        private IRepository<GroupLogInfo> GlRepository { get; }
        protected IHubContext CalrivexHubContext { get; }

        /// <summary>
        /// Set to "GartaRix" by RegisterClient and used as the MQTT client id, the own topic and
        /// the SignalR monitoring group. It is null until RegisterClient runs, which is why the
        /// raw-text SendMessage falls back to "" in its echo.
        /// </summary>
        public String ClientId { get; set; }

        /// <summary>
        /// Maps a group number to its ScenePusher. It is read and written by StartPushScene,
        /// StopPushScene, ReceiveStart and SendScenePusher.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ScenePusher> _scenePushes = new ConcurrentDictionary<string, ScenePusher>();
        private static M2MqttMsgClient Client = new M2MqttMsgClient();

        /// <summary>
        /// Order matters here: the old connection is closed, a new client replaces the static one,
        /// and it is registered before the two announcements. Those announcements go to the own
        /// topic and to the "WeEngine" topic, through the new client.
        /// </summary>
        public void RefreshClient()
        {
            LogHelper.LogInfo(this, "客户端" + ClientId + "开始强制刷新！");
            Client.DisConnect();
            Client = new M2MqttMsgClient();
            RegisterClient();
            SendMessage(ClientId, "客户端" + ClientId + "已强制刷新！");
            SendMessage("WeEngine", "客户端" + ClientId + "已强制刷新！");
        }

        /// <summary>
        /// 服务器端根据不同的客户端连接注册不同的连接
        /// </summary>
        public void RegisterClient()
        {
            ClientId = "GartaRix";
            // Connection settings for ClientId are fetched through the cache, with the data-center
            // URL. If none are found, the method returns without setting options or a handler, so
            // nothing is subscribed.
            var msg = CacheMangerEx.GetMsgClientDto(CacheManager, ClientId, _url);
            if (msg == null)
            {
                LogHelper.LogError(this, "未查询到消息客户端" + ClientId + "的配置！");
                return;
            }
            // Options and the received handler must be in place before Subscribe, because
            // Subscribe only acts when CheckClient passes.
            Client.SetOptions(msg.ServerIp, msg.ServerPort, ClientId, msg.Name, msg.SecretKey);
            Client.SetReceivedHandler(ReceivedHandler);
            Subscribe();
        }

        private void Subscribe()
        {
            if (Client.CheckClient())
            {
                // The own topic is subscribed with false and all later topics with true. Each
                // subscription is echoed to the monitoring group, with the topic shown under the
                // ClientId prefix.
                Client.SubscribeTopic(ClientId, false);
                CalrivexHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = ClientId, msg = "订阅主题" });

                Client.SubscribeTopic("Heartbeat", true);
                CalrivexHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = ClientId + "/Heartbeat", msg = "订阅主题" });
                // For an enum, the public static fields are exactly its members, so each
                // MessageType member gets its own "<Name>/+" wildcard subscription.
                foreach (FieldInfo field in typeof(MessageType).GetFields(BindingFlags.Static | BindingFlags.Public))
                {
                    var typeName = field.Name;
                    Client.SubscribeTopic(typeName + "/+", true);
                    CalrivexHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = ClientId + "/" + typeName + "/+", msg = "订阅主题" });
                }
            }
        }

        /// <summary>
        /// Serializes the message and publishes it under the type's name, to clientId when one is
        /// given. The echo topic uses this client's own ClientId rather than the target.
        /// </summary>
        public void SendMessage(WeMessage message, MessageType type, string clientId = null)
        {
            if (Client.NotValidate)
                RegisterClient();
            var json = message.Obj2String();
            Client.SendMsg(type.ToString(), json, clientId);
            CalrivexHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = string.Format("{0}/{1}/", ClientId, type), msg = json });
        }

        /// <summary>
        /// Type and target both come from the message, and here the echo topic shows the target
        /// client id.
        /// </summary>
        public void SendMessage(WeMessage message)
        {
            if (Client.NotValidate)
                RegisterClient();
            var json = message.Obj2String();
            Client.SendMsg(message.Type.ToString(), json, message.TargetClientId);
            CalrivexHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = string.Format("{0}/{1}/", message.TargetClientId, message.Type), msg = json });
        }

        /// <summary>
        /// Sends raw text to this client's own topic.
        /// </summary>
        public void SendMessage(string msg)
        {
            if (Client.NotValidate)
                RegisterClient();
            Client.SendMessage(ClientId, msg);
            CalrivexHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = ClientId ?? "", msg });
        }

        /// <summary>
        /// Sends raw text to any topic. RefreshClient uses it for its two announcements.
        /// </summary>
        public void SendMessage(string topic, string msg)
        {
            if (Client.NotValidate)
                RegisterClient();
            Client.SendMessage(topic, msg);
            CalrivexHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic, msg });
        }

        /// <summary>
        /// Deserializes the JSON into WeMessage and calls one handler per known type; types without
        /// a case are ignored. A null result is logged with the raw text. Exceptions from parsing
        /// or from a handler are logged and swallowed, so they never escape the MQTT receive
        /// callback.
        /// </summary>
        private void ReceiveMsgHandler(string msg)
        {
            try
            {
                var message = msg.Str2Obj<WeMessage>();
                if (message != null)
                {
                    switch (message.Type)
                    {
                        case MessageType.Start:
                            ReceiveStart(message);
                            break;
                        case MessageType.End:
                            ReceiveEnd(message);
                            break;
                        case MessageType.RunningInfo:
                            ReceiveRunningInfo(message);
                            break;
                        case MessageType.RoundScore:
                            ReceiveRoundScore(message);
                            break;
                        case MessageType.Scene:
                            ReceiveScene(message);
                            break;
                        case MessageType.Guide:
                            ReceiveGuide(message);
                            break;
                        case MessageType.Environment:
                            ReceiveEnvironment(message);
                            break;
                        case MessageType.MatchSuccess:
                            ReceiveMatchSuccess(message);
                            break;
                        case MessageType.CommonMessage:
                            ReceiveCommonMsg(message);
                            break;
                    }
                }
                else
                    LogHelper.LogError(typeof(GartaRixMsgClientManager), "MSG ERROR:" + msg);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(typeof(GartaRixMsgClientManager), ex);
            }
        }

        /// <summary>
        /// Decodes the payload as UTF-8 and echoes every message, heartbeats included, to the
        /// monitoring group. Only after that are own-topic and heartbeat messages dropped before
        /// dispatch.
        /// </summary>
        private void ReceivedHandler(object sender, MqttMsgPublishEventArgs e)
        {
            string json = Encoding.UTF8.GetString(e.Message);
            CalrivexHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = e.Topic, msg = json });
            if (e.Topic == ClientId || e.Topic == ClientId + "/Heartbeat")
                return;
            ReceiveMsgHandler(json);
        }

        /// <summary>
        /// 接收到开始消息执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveStart(WeMessage message)
        {
            // RunningId carries the group number, which is the CampGroupInfo Id.
            string groupNo = message.RunningId;
            // CampInfo is loaded with the group because the camp's state and start date are read
            // and written below.
            var group = GroupRepository.GetAllIncluding(a => a.CampInfo).FirstOrDefault(a => a.Id == groupNo);
            if (group != null)
            {
                // One timestamp is shared so that the first group's start date equals the camp's
                // start date.
                DateTime time = DateTime.Now;
                group.CampGroupState = CampGroupStateDefinition.Run;
                group.StartDate = time;
                GroupRepository.Update(group);
                UnitOfWorkManager.Current.SaveChanges();
                // Only the first group to start moves the camp to Run and stamps its start
                // date. Later groups keep that date and skip the camp-wide reload.
                if (group.CampInfo.CampState != CampStateDefinition.Run)
                {
                    group.CampInfo.CampState = CampStateDefinition.Run;
                    group.CampInfo.StartDate = time;
                    CampRepository.Update(group.CampInfo);
                    UnitOfWorkManager.Current.SaveChanges();
                    // Spec and play pages are reloaded for the whole camp's SignalR group only on
                    // the camp's first start.
                    CalrivexHubContext.Clients.Group(group.CampNo).getReloadSpec(new { No = group.CampNo }.Obj2String());
                    CalrivexHubContext.Clients.Group(group.CampNo).getReloadPlay(new { No = group.CampNo }.Obj2String());
                }
                // Student, leader and public pages of the camp are reloaded on every group start,
                // each with this group's number.
                ReloadPage(group.CampNo, groupNo);

                // A fresh pusher with a handler targeting the group's SignalR group replaces any
                // earlier one for this group. It is not started here; Start is called only from
                // StartPushScene.
                var scenePusher = new ScenePusher();
                scenePusher.SendMsg += (msg) =>
                {
                    PushMessage(msg, groupNo);
                };
                _scenePushes[groupNo] = scenePusher;
            }
        }

        /// <summary>
        /// Sends three reload events to the camp's SignalR group, each carrying the JSON {No: no}.
        /// </summary>
        private void ReloadPage(string campNo, string no)
        {
            CalrivexHubContext.Clients.Group(campNo).getReloadStu(new { No = no }.Obj2String());
            CalrivexHubContext.Clients.Group(campNo).getReloadLeader(new { No = no }.Obj2String());
            CalrivexHubContext.Clients.Group(campNo).getReloadPublic(new { No = no }.Obj2String());
        }

        /// <summary>
        /// 接收到结束消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveEnd(WeMessage message)
        {
            // Only the group's pusher is stopped; group and camp state are left as they are.
            // Nothing happens if no pusher exists for the group.
            StopPushScene(message.RunningId);
        }

        /// <summary>
        /// 接收到运行统计数据时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveRunningInfo(WeMessage message)
        {
            string groupNo = message.RunningId;
            // Live data is pulled from the engine before any database access, and a null result
            // leaves everything unchanged.
            var info = GetRunningInfo(groupNo);
            if (info != null)
            {
                var group = GroupRepository.FirstOrDefault(a => a.Id == groupNo);
                if (group != null)
                {
                    // The stored round index is compared before it is overwritten below, so leader
                    // pages reload only when the round has moved on.
                    if (group.RoundIndex != info.CurrentRoundIndex)
                    {
                        CalrivexHubContext.Clients.Group(group.CampNo).getReloadLeader(new { No = groupNo }.Obj2String());
                    }
                    info.Name = group.Name;
                    // The snapshot is cached under the bare group number in GroupRunningInfoCache.
                    // The same cache also holds the SCORE-keyed round scores.
                    CacheManager.GetCache("GroupRunningInfoCache").Set(groupNo, info);
                    // The snapshot is also persisted as JSON on the group row.
                    group.RunningInfo = info.Obj2String();
                    group.RoundIndex = info.CurrentRoundIndex;
                    GroupRepository.Update(group);
                    UnitOfWorkManager.Current.SaveChanges();
                    CalrivexHubContext.Clients.Group(group.CampNo).getRunningChange(new { No = groupNo }.Obj2String());
                }
            }
        }

        /// <summary>
        /// 获取组的实时数据
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        private PackageDataNode GetRunningInfo(string no)
        {
            // Posts an empty body to the engine's QueryPackageDataNode endpoint with the group
            // number as id, then deserializes the reply.
            var res = HttpHelper.RequestPost($"{_engineUrl.Ew("/")}api/services/Engine/Run/QueryPackageDataNode?id={no}", "");
            return res.Str2Obj<PackageDataNode>();
        }

        /// <summary>
        /// 接收到轮次评分消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveRoundScore(WeMessage message)
        {
            string groupNo = message.RunningId;
            var roundScore = message.Content.Str2Obj<RoundScoreInfo>();
            if (roundScore == null)
                return;
            var group = GroupRepository.FirstOrDefault(a => a.Id == groupNo);
            if (group == null)
                return;
            // Loads the stored score for this group and round through CacheMangerEx, blocking on
            // the async result. It is null for a round not yet scored.
            var score = CacheMangerEx.GetGroupRoundScore(CacheManager, groupNo, roundScore.RoundIndex, GsRepository).Result;
            List<TagScoreInfo> tags = new List<TagScoreInfo>();
            List<TagScoreInfo> behaviorTags = new List<TagScoreInfo>();
            // These are the previously stored tag scores. When there is no stored score, every
            // later lookup through ?. finds nothing.
            List<TagScoreInfo> groupTags = score != null ? score.BehaviorTagScoreInfo.Str2Obj<List<TagScoreInfo>>() : null;
            // The camp's tag list fixes which tags are saved and in what order. Reported tags
            // missing from the list are dropped.
            List<string> engineTags = CacheMangerEx.GetCampTags(CacheManager, group.CampNo, CampRepository).Result;
            // When TagScores is null, tags stays empty and the saved BehaviorTagScoreInfo becomes
            // an empty list.
            if (roundScore.TagScores != null)
            {
                foreach (var tNo in engineTags)
                {
                    // Tag numbers are compared after Trim, so surrounding whitespace does not
                    // prevent a match.
                    TagScoreInfo tagScore = roundScore.TagScores.FirstOrDefault(a => a.TagNo.Trim() == tNo.Trim());
                    if (tagScore != null)
                    {
                        // This copy is taken before the accumulation below, so the page event
                        // carries this round's raw scores, while tags holds the accumulated values
                        // that are saved.
                        behaviorTags.Add(new TagScoreInfo { TagNo = tNo, SystemScore = tagScore.SystemScore, TotalScore = tagScore.TotalScore });
                        TagScoreInfo preRoundTag = groupTags?.FirstOrDefault(a => a.TagNo.Trim() == tagScore.TagNo.Trim());
                        if (preRoundTag != null)
                        {
                            // The correction score stays 0 if the stored value was 0. Otherwise it
                            // adds this round's system score, and it is computed before the
                            // cap below. Example: stored system 3, stored correction 5, this round
                            // 4 gives system 7 and correction 9. With a total of 6, system is
                            // then capped to 6 while correction stays 9.
                            tagScore.CorrectionScore = preRoundTag.CorrectionScore == 0 ? 0 : preRoundTag.CorrectionScore + tagScore.SystemScore;
                            tagScore.SystemScore = preRoundTag.SystemScore + tagScore.SystemScore;
                            tagScore.SystemScore = tagScore.SystemScore > tagScore.TotalScore ? tagScore.TotalScore : tagScore.SystemScore;
                        }
                    }
                    else
                    {
                        // A camp tag missing from the report keeps its stored entry unchanged, or
                        // gets an all-zero entry when none is stored.
                        TagScoreInfo preTag = groupTags?.FirstOrDefault(a => a.TagNo.Trim() == tNo.Trim());
                        if (preTag == null)
                        {
                            preTag = new TagScoreInfo();
                            preTag.TagNo = tNo;
                            preTag.CorrectionScore = 0;
                            preTag.SystemScore = 0;
                            preTag.TotalScore = 0;
                        }
                        tagScore = preTag;
                    }
                    tags.Add(tagScore);
                }
            }
            if (roundScore.KeyWords.IsNotEmpty())
            {
                int logId;
                // Only the first '|'-separated part of KeyWords is read as a log id. For "12|x",
                // log 12 is marked HasMatch; a non-numeric first part is ignored.
                if (int.TryParse(roundScore.KeyWords.Split('|')[0], out logId))
                {
                    var glInfo = GlRepository.FirstOrDefault(a => a.Id == logId);
                    if (glInfo != null)
                    {
                        glInfo.LogState = LogStateDefinition.HasMatch;
                        GlRepository.Update(glInfo);
                    }
                }
            }
            if (score == null)
            {
                // A first score for the round is inserted, with the round's total as SystemScore
                // and the accumulated tags as JSON.
                score = new GroupScoreInfo
                {
                    CampNo = group.CampNo,
                    GroupNo = groupNo,
                    RoundIndex = roundScore.RoundIndex,
                    SystemScore = roundScore.RoundScore,
                    BehaviorTagScoreInfo = tags.Obj2StringCamelCase()
                };
                GsRepository.Insert(score);
            }
            else
            {
                //detached instance问题
                score.CampGroupInfo = null;
                // An existing row keeps its camp and round but gets this message's total and the
                // recomputed tags.
                score.GroupNo = groupNo;
                score.SystemScore = roundScore.RoundScore;
                score.BehaviorTagScoreInfo = tags.Obj2StringCamelCase();
                GsRepository.Update(score);
            }
            // Caches the score under a key such as "SCORE-G1-2" for group G1, round 2.
            CacheManager.GetCache("GroupRunningInfoCache").Set($"SCORE-{groupNo}-{roundScore.RoundIndex}", score);
            // Pages receive only the tags reported this round, with raw scores, serialized in
            // camelCase.
            CalrivexHubContext.Clients.Group(group.CampNo).getRoundScore(new { GroupNo = groupNo, RoundIndex = roundScore.RoundIndex, RoundScore = roundScore.RoundScore, TagScores = behaviorTags }.Obj2StringCamelCase());
        }

        /// <summary>
        /// 接收到场景切换消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveScene(WeMessage message)
        {
            string groupNo = message.RunningId;
            var scene = message.Content.Str2Obj<SceneDto>();
            if (scene != null)
            {
                var group = GroupRepository.FirstOrDefault(a => a.Id == groupNo);
                if (group != null)
                {
                    // Gets the group's cached list of visited scene paths and marks it changed. A
                    // path is appended only once, so repeated scenes do not duplicate entries.
                    var paths = CacheMangerEx.GetSceneNos(CacheManager, groupNo, GroupRepository).Result;
                    paths.hasChange = true;
                    paths.PathList = paths.PathList ?? new List<string>();
                    if (!paths.PathList.Contains(scene.Path))
                    {
                        paths.PathList.Add(scene.Path);
                    }
                    CacheManager.GetCache("SceneInfoCache").Set($"SceneNos-{groupNo}", paths);
                    // The new scene path is pushed through the group's pusher, which creates the
                    // pusher when it is missing.
                    SendScenePusher(groupNo, groupNo, new ScenePushMessage(groupNo, scene.Path));
                    // A phone question is raised only when the camp maps this scene number to a
                    // non-empty PhoneQuestionNo.
                    var map = SceneMapRepository.FirstOrDefault(a => a.CampNo == group.CampNo && a.SceneNo == scene.No);
                    if (map != null && !string.IsNullOrEmpty(map.PhoneQuestionNo))
                    {
                        var id = GlRepository.InsertAndGetId(new GroupLogInfo
                        {
                            CampNo = group.CampNo,
                            GroupNo = groupNo,
                            RoundIndex = group.RoundIndex == 0 ? 1 : group.RoundIndex,
                            LogCommand = LogCommandDefinition.PhoneQuestion,
                            LogType = LogTypeDefinition.Phone,
                            LogMessage = "",
                            ExtendInfo1 = map.PhoneQuestionNo,
                            ExtendInfo2 = scene.No,
                            ExtendInfo3 = scene.Path
                        });
                        // The push carries the group number and the new log id; ReceiveRoundScore
                        // reads the same kind of id from the first part of KeyWords.
                        SendScenePusher(groupNo, groupNo, new ScenePushMessage((int)RunningMessageType.PhoneQuestion)
                        {
                            content = new { no = groupNo, logId = id }.Obj2String()
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 接收到消息提示消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveGuide(WeMessage message)
        {
            string groupNo = message.RunningId;
            // An unknown group number ends the handler silently.
            if (GroupRepository.FirstOrDefault(a => a.Id == groupNo) == null)
            {
                return;
            }
            // The guide content is forwarded unchanged through the group's pusher.
            SendScenePusher(groupNo, groupNo, new ScenePushMessage((int)RunningMessageType.Guide)
            {
                content = message.Content
            });
        }

        /// <summary>
        /// 接收到环境数据消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveEnvironment(WeMessage message)
        {
            string groupNo = message.RunningId;
            if (GroupRepository.FirstOrDefault(a => a.Id == groupNo) == null)
            {
                return;
            }
            // The environment content is forwarded unchanged through the group's pusher.
            SendScenePusher(groupNo, groupNo, new ScenePushMessage((int)RunningMessageType.Environment)
            {
                content = message.Content
            });
        }

        /// <summary>
        /// 接收到相符匹配数据消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveMatchSuccess(WeMessage message)
        {
            string groupNo = message.RunningId;
            if (GroupRepository.FirstOrDefault(a => a.Id == groupNo) == null)
            {
                return;
            }
            // Match results bypass the pusher and go straight to the group's SignalR group.
            CalrivexHubContext.Clients.Group(groupNo).getMatchSuccess(message.Content);
        }

        /// <summary>
        /// 接收到通用消息时执行的方法
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveCommonMsg(WeMessage message)
        {
            string groupNo = message.RunningId;
            if (GroupRepository.FirstOrDefault(a => a.Id == groupNo) == null)
            {
                return;
            }
            // The common-message content is forwarded unchanged through the group's pusher.
            SendScenePusher(groupNo, groupNo, new ScenePushMessage((int)RunningMessageType.Common)
            {
                content = message.Content
            });
        }

        /// <summary>
        /// Reuses the group's pusher or creates one without a handler, stores it, and returns the
        /// result of Start. A pusher created here gets its handler from a later SendScenePusher
        /// when NeedHandle is true.
        /// </summary>
        public static bool StartPushScene(string groupNo)
        {
            ScenePusher pusher = _scenePushes.ContainsKey(groupNo) ? _scenePushes[groupNo] : new ScenePusher();
            _scenePushes[groupNo] = pusher;
            return pusher.Start();
        }

        public static void StopPushScene(string no)
        {
            // Nothing happens for an unknown group. A stopped pusher stays in the map and is
            // reused.
            if (_scenePushes.ContainsKey(no))
                _scenePushes[no].Stop();
        }

        /// <summary>
        /// no is the map key and code is the SignalR group; every caller here passes the group
        /// number for both.
        /// </summary>
        private void SendScenePusher(string no, string code, ScenePushMessage pushMsg)
        {
            ScenePusher pusher;
            if (_scenePushes.ContainsKey(no))
            {
                pusher = _scenePushes[no];
                // A handler is attached only while the pusher has none (NeedHandle), so each push
                // reaches the pages once.
                if (pusher.NeedHandle)
                {
                    pusher.SendMsg += (msg) =>
                    {
                        PushMessage(msg, code);
                    };
                }
            }
            else
            {
                // A missing pusher is created with its handler and stored, so later calls find it.
                pusher = new ScenePusher();
                pusher.SendMsg += (msg) =>
                {
                    PushMessage(msg, code);
                };
                _scenePushes[no] = pusher;
            }
            pusher.Push(pushMsg);
        }

        /// <summary>
        /// Maps the push type to a client method on the given group. Scene pushes send the whole
        /// message, the others send only content, and types without a case are dropped.
        /// </summary>
        private void PushMessage(ScenePushMessage msg, string code)
        {
            switch (msg.type)
            {
                case (int)RunningMessageType.Scene:
                    CalrivexHubContext.Clients.Group(code).getNewScene(msg);
                    break;
                case (int)RunningMessageType.Guide:
                    CalrivexHubContext.Clients.Group(code).getGuide(msg.content);
                    break;
                case (int)RunningMessageType.Environment:
                    CalrivexHubContext.Clients.Group(code).getEnvironment(msg.content);
                    break;
                case (int)RunningMessageType.Common:
                    CalrivexHubContext.Clients.Group(code).getCommonMsg(msg.content);
                    break;
                case (int)RunningMessageType.PhoneQuestion:
                    CalrivexHubContext.Clients.Group(code).getPhoneQuestion(msg.content);
                    break;
            }
        }
    }
}
