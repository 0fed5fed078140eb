using Abp.AutoMapper;
using Abp.Application.Services.Dto;
 
using System.ComponentModel.DataAnnotations;
using IwbZero.AppServiceBase;
using AutoMapper.Configuration.Annotations;
using System.Collections.Generic;

namespace GartaRix.BasicInfo.PhoneQuestion.Dto
{
    #region 回答词
    /// <summary>
    /// Type selects the kind of answer; for voice answers Content is expected to be empty, and
    /// Keywords is limited to 100 characters.
    /// </summary>
    [AutoMapTo(typeof(PhoneAnswerInfo))]
    [AutoMapFrom(typeof(PhoneAnswerInfo))]
    public class PhoneAnswerDto : IwbEntityDto<int>
    {
        /// <summary>
        /// 回答(语音回答为空)
        /// </summary>
        [MaxLength(200)]
        public string Content { get; set; }
        /// <summary>
        /// 关键词
        /// </summary>
        [MaxLength(100)]
        public string Keywords { get; set; }
        /// <summary>
        /// 类型(1语音  4动作  5表情  6文本回复)
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 提问编号
        /// </summary>
        public string QuestionNo { get; set; }
    }
    #endregion
    #region 电话提问表

    /// <summary>
    /// 创建输入
    /// </summary>
    [AutoMapTo(typeof(PhoneQuestionInfo))]
    public class PhoneQuestionCreateDto: IwbEntityDto
    {        
        /// <summary>
        /// 名称
        /// </summary>
        [StringLength(50)]
        public string Name { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        [StringLength(200)]
        public string Content { get; set; }

        /// <summary>
        /// 类型(1指令提问 2普通问答 3智能问答)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [StringLength(200)]
        public string Tag { get; set; }
        /// <summary>
        /// 回答词组
        /// </summary>
        [Ignore]
        public List<PhoneAnswerDto> Answers { get; set; } = new List<PhoneAnswerDto>();

    }

    /// <summary>
    /// 输出内容
    /// </summary>
    [AutoMapTo(typeof(PhoneQuestionInfo))]
    [AutoMapFrom(typeof(PhoneQuestionInfo))]
    public class PhoneQuestionDto : EntityDto<string>
    {       
        
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 类型(1指令提问 2普通问答 3智能问答)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        public string Tag { get; set; }
    }

   

    /// <summary>
    /// 更新输入
    /// </summary>
    [AutoMapTo(typeof(PhoneQuestionInfo))]
    public class PhoneQuestionUpdateDto : EntityDto<string>
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringLength(50)]
        public string Name { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        [StringLength(200)]
        public string Content { get; set; }

        /// <summary>
        /// 类型(1指令提问 2普通问答 3智能问答)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [StringLength(200)]
        public string Tag { get; set; }

        /// <summary>
        /// 回答词组
        /// </summary>
        [Ignore]
        public List<PhoneAnswerDto> Answers { get; set; } = new List<PhoneAnswerDto>();

    }
    #endregion
}
