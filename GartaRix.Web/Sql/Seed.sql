-- Start data. admin / 123qwe (ASP.NET Core Identity PasswordHasher v3 hash).
INSERT INTO AbpTenants (Id, TenancyName, Name, IsActive) VALUES (1, 'Default', 'Default', 1);

INSERT INTO AbpUsers (Id, TenantId, UserName, Name, Surname, EmailAddress, Password, IsActive, AccountType, AccountNo, UserType, CreationTime, IsDeleted)
VALUES (1, 1, 'admin', '系统管理员', 'admin', 'admin@gartarix.local',
        'AQAAAAIAAYagAAAAELD5PEbf/GDAoycFwHtLdPsH+LbGUB5lTig6hmIwIxmos6PB0egpWThcUSjkhbpHZQ==', 1, 1, 'admin', 0,
        '2024-06-01 00:00:00', 0);

INSERT INTO AbpRoles (Id, Name, DisplayName) VALUES (1, 'Admin', '管理员');
INSERT INTO AbpRoles (Id, Name, DisplayName) VALUES (2, 'System', '系统');

-- application settings: with multi-tenancy off ABP reads them as tenant 1's (UserId NULL)
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'SYSTEMDOWNLOADPATH', 'Download');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'SYSTEMUPLOADFILEEXT', 'jpg,png,mp4,pdf,txt');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'SIGONGWULITAG', '对媒体,对上级,对下级,对相关单位|决策力,协调力,研判力,舆论引导力,掌控力');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'REPORTTAGLEVEL', '90:优秀,75:良好,60:合格,0:待提高');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'EVALCHECKROLE', 'N');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'SystemRecordIdPrefix', 'JY');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'WEDATACENTERIP', 'http://127.0.0.1:5080/');
INSERT INTO AbpSettings (TenantId, UserId, Name, Value) VALUES (1, NULL, 'WEENGINEIP', 'http://127.0.0.1:5080/');

-- state lists (CampStateDefinition, CampGroupStateDefinition, PhoneQuestionTypeDefinition, PhoneAnswerTypeDefinition, PortraitRemarkTypeDefinition)
INSERT INTO Sys_States (TableName, ColumnName, CodeValue, DisplayValue, CreationTime, IsDeleted) VALUES
    ('Camp', 'State', '1', '新建', '2024-06-01 00:00:00', 0),
    ('Camp', 'State', '2', '已审核', '2024-06-01 00:00:00', 0),
    ('Camp', 'State', '3', '运行中', '2024-06-01 00:00:00', 0),
    ('Camp', 'State', '8', '异常', '2024-06-01 00:00:00', 0),
    ('Camp', 'State', '9', '已结束', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '1', '新建', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '2', '运行中', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '3', '生成报告', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '4', '异常', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '9', '已结束', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '101', '演练已就绪', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '102', '组建指挥部中', '2024-06-01 00:00:00', 0),
    ('CampGroup', 'State', '103', '指挥部已组建', '2024-06-01 00:00:00', 0),
    ('PhoneQuestion', 'Type', '1', '部分回答', '2024-06-01 00:00:00', 0),
    ('PhoneQuestion', 'Type', '2', '单选', '2024-06-01 00:00:00', 0),
    ('PhoneQuestion', 'Type', '3', '多选', '2024-06-01 00:00:00', 0),
    ('PhoneAnswer', 'Type', '1', '正确', '2024-06-01 00:00:00', 0),
    ('PhoneAnswer', 'Type', '2', '错误', '2024-06-01 00:00:00', 0),
    ('PortraitRemark', 'Type', '1', '场景备注', '2024-06-01 00:00:00', 0),
    ('PortraitRemark', 'Type', '2', '司共备注', '2024-06-01 00:00:00', 0),
    ('PortraitRemark', 'Type', '3', '物理备注', '2024-06-01 00:00:00', 0),
    ('PortraitRemark', 'Type', '4', '短板命令', '2024-06-01 00:00:00', 0),
    ('PortraitRemark', 'Type', '5', '专家点评', '2024-06-01 00:00:00', 0),
    ('PortraitRemark', 'Type', '6', '手动留痕', '2024-06-01 00:00:00', 0);

-- training roles (no service creates them); ids in the record-id form <prefix><011 = DataLibType.TrainRole><counter>
INSERT INTO Bs_TrainingRoles (Id, RoleName, Description, IsEnabled, CreationTime, CreatorUserId, IsDeleted) VALUES
    ('JY011000000001', '总指挥', '统筹处置，作出决策', 1, '2024-06-01 00:00:00', 1, 0),
    ('JY011000000002', '新闻发言人', '对外发布信息，回答记者提问', 1, '2024-06-01 00:00:00', 1, 0),
    ('JY011000000003', '舆情研判员', '监测并研判舆情走向', 1, '2024-06-01 00:00:00', 1, 0),
    ('JY011000000004', '协调联络员', '联络上级、下级及相关单位', 1, '2024-06-01 00:00:00', 1, 0),
    ('JY011000000005', '现场处置员', '负责现场处置与信息回传', 1, '2024-06-01 00:00:00', 1, 0);
