/*
 * Plain transfer shapes for camp settings: a scene with its attachments and phone question, a
 * camp's role groups, a camp's behavior tags, and a request naming a camp and a count of groups.
 */
using System.Collections.Generic;

namespace GartaRix.TrainingCamp.Dto
{
    public class CampSceneAttachDto
    {
        public string CampNo { get; set; }
        public string CampName { get; set; }

        public string SceneNo { get; set; }
        public string SceneName { get; set; }
        /// <summary>
        ///文件编号,多个用逗号分开,根据PhoneQuestionNos
        /// </summary>
        public string AttachNos { get; set; }

        /// <summary>
        /// Holds full attachment details alongside the comma-separated AttachNos string.
        /// </summary>
        public List<GartaRix.Configuration.Cache.CampAttachDto> AttachInfos { get; set; }

        public string PhoneQuestionNos { get; set; }
        public GartaRix.BasicInfo.PhoneQuestion.Dto.PhoneQuestionDto QuestionInfo { get; set; }
    }
    public class CampRoleGroupDto
    {
        public List<BasicInfo.TrainingRoleGroup.Dto.TrainingRoleGroupDto> AllGroups { get; set; }


        /// <summary>
        /// Carries only group numbers as strings, next to the full records in AllGroups.
        /// </summary>
        public List<string> GroupNos { get; set; }
        public string CampNo { get; set; }
    }

    public class CampTagDto
    {
        public List<WeEngine.CommonDto.WeInfo.WeBehaviorTagDto> AllTags { get; set; }


        /// <summary>
        /// Unlike AllTags, which is a list, this carries the tag numbers in a single string.
        /// </summary>
        public string BehaviorTagNos { get; set; }
        public string CampNo { get; set; }
    }



    public class GroupCreateDto
    {
        public string CampNo { get; set; }
        public int Count { get; set; }
    }
}
