using System.ComponentModel.DataAnnotations;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Applications;

/// <summary>Ссылка на сохранённый файл заявления</summary>
public sealed record ApplicationFileReference(string StoragePath, string FileName, string ContentType);

/// <summary>
/// Domain-получатель входящего заявления. Не реализует специализированные контракты.</summary>
public class ApplicationSubmissionDetailDto
{
    /// <summary>Id</summary>
    [Required] public Guid Id { get; set; }

    /// <summary>Номер заявки</summary>
    [Required] public string SubmissionNumber { get; set; }

    /// <summary>Идентификатор типа заявления</summary>
    [Required] public ApprovalTypeId ApprovalTypeId { get; set; }

    /// <summary>Подтип заявления об одобрении физического лица</summary>
    public string? PersonApprovalSubtype { get; set; }

    /// <summary>Lifecycle-статус заявления</summary>
    [Required] public ApplicationStatus Status { get; set; }

    /// <summary>Внутренний вид входящего заявления</summary>
    [Required] public ApplicationKind Kind { get; set; }

    /// <summary>Обработка ведётся как pro-bono или платно</summary>
    [Required] public ApplicationProcessingStage ProcessingStage { get; set; }

    /// <summary>Заявитель — физлицо</summary>
    [Required] public int ApplicantPersonId { get; set; }

    /// <summary>Отображаемое имя заявителя</summary>
    [Required] public string ApplicantName { get; set; }

    /// <summary>Email заявителя</summary>
    public string? ApplicantEmail { get; set; }

    /// <summary>Компания заявителя</summary>
    public int? CompanyId { get; set; }

    /// <summary>Название компании заявителя</summary>
    public string? CompanyName { get; set; }

    /// <summary>Регистрационный номер компании заявителя</summary>
    public string? CompanyOrgNumber { get; set; }

    /// <summary>Время отправки заявления</summary>
    [Required] public DateTime SubmittedAt { get; set; }

    /// <summary>JSON-снимок специализированной payload-модели</summary>
    [Required] public string PayloadJson { get; set; }

    /// <summary>Версия схемы PayloadJson</summary>
    [Required] public int PayloadSchemaVersion { get; set; }

    /// <summary>Путь к подписанному договору-оферте PDF</summary>
    public string? ContractPdfPath { get; set; }

    /// <summary>ФИО подписанта договора</summary>
    public string? SignedName { get; set; }

    /// <summary>Дата подписания договора</summary>
    public DateTime? SignedDate { get; set; }

    /// <summary>Причина отклонения или отзыва заявления</summary>
    public string? RejectionReason { get; set; }

    /// <summary>Примечание о перенесённом одобрении</summary>
    public string? TransferredApprovalNote { get; set; }

    /// <summary>Идентификатор созданного или связанного одобрения</summary>
    public int? ProcessedApprovalId { get; set; }

    /// <summary>Номер одобрения projection-таблицы</summary>
    public string? ProcessedApprovalNumber { get; set; }

    /// <summary>Название препарата</summary>
    public string? ProductName { get; set; }

    /// <summary>Для препаратов — группы препаратов</summary>
    [Required] public IReadOnlyList<ApplicationProductGroupDto> ProductGroups { get; set; } = [];

    /// <summary>Руководство к препарату</summary>
    public string? Guidelines { get; set; }

    /// <summary>Области специалиста</summary>
    public string? SpecialistAreas { get; set; }

    /// <summary>Начальник отдела исследований и разработок/отдела исследований и разработок, назначенный на заявку</summary>
    public int? AssignedHeadOfResearchId { get; set; }

    /// <summary>Начальник отдела исследований и разработок/отдела исследований и разработок, назначенный на заявку</summary>
    public string? AssignedHeadOfResearchName { get; set; }

    /// <summary>Время назначения начальника отдела исследований и разработок/отдела исследований и разработок</summary>
    public DateTime? AssignedAt { get; set; }

    /// <summary>Состояние рассмотрения заявки</summary>
    [Required] public ApplicationSubmissionWorkflowDto Workflow { get; set; } = new();

    /// <summary>Вложения заявления</summary>
    [Required] public IReadOnlyList<ApplicationSubmissionAttachmentDto> Attachments { get; set; } = [];

    /// <summary>Время последнего оперативного направления начальнику отдела исследований и разработок</summary>
    public DateTime? LastForwardedAt { get; set; }

    /// <summary>Дата и время архивации заявки</summary>
    public DateTime? ArchivedAt { get; set; }

    /// <summary>Сотрудник РУ, архивировавший заявку</summary>
    public int? ArchivedByEmployeeId { get; set; }

    /// <summary>Отображаемое имя архивирующего сотрудника</summary>
    public string? ArchivedByEmployeeName { get; set; }

    /// <summary>Текущий воркфлоу одобрения, предотвращающий создание дубля</summary>
    public string? ProcessedApprovalConflict { get; set; }
}

public sealed class ApplicationSubmissionWorkflowDto
{
    /// <summary>Текущая стадия внутреннего рассмотрения</summary>
    [Required] public ApplicationReviewStage Stage { get; set; }

    /// <summary>Версия для предотвращения конкурентного обновления</summary>
    [Required] public int Version { get; set; }

    /// <summary>Начальник отдела исследований и разработок/отдела исследований и разработок, назначенный на заявку</summary>
    public ApplicationAssignedEmployeeDto? AssignedHeadOfResearch { get; set; }

    /// <summary>Руководители проекта, получившие задания на оценку</summary>
    [Required] public IReadOnlyList<ApplicationAssignedEmployeeDto> AssignedProjectLeaders { get; set; } = [];

    /// <summary>История перемещений и возвратов</summary>
    [Required] public IReadOnlyList<ApplicationWorkflowEventDto> History { get; set; } = [];

    /// <summary>Возможности текущего пользователя на сервере</summary>
    [Required] public ApplicationWorkflowCapabilitiesDto Capabilities { get; set; } = new();
}

public sealed class ApplicationAssignedEmployeeDto
{
    /// <summary>Идентификатор сотрудника</summary>
    [Required] public int EmployeeId { get; set; }

    /// <summary>Отображаемое имя</summary>
    [Required] public string Name { get; set; }

    /// <summary>Дата и время назначения сотрудника</summary>
    public DateTime? AssignedAt { get; set; }

}

public sealed class ApplicationWorkflowEventDto
{
    /// <summary>Идентификатор события</summary>
    [Required] public long Id { get; set; }

    /// <summary>Тип действия workflow</summary>
    [Required] public ApplicationWorkflowEventType Type { get; set; }

    /// <summary>Сотрудник, выполнивший действие</summary>
    [Required] public int ActorEmployeeId { get; set; }

    /// <summary>Отображаемое имя сотрудника-инициатора</summary>
    [Required] public string ActorName { get; set; }

    /// <summary>Получатели действия</summary>
    [Required] public ApplicationWorkflowTargetRole TargetRole { get; set; }

    /// <summary>Имена получателей действия</summary>
    [Required] public IReadOnlyList<string> RecipientNames { get; set; } = [];

    /// <summary>Сопровождающий действие комментарий</summary>
    public string? Comment { get; set; }

    /// <summary>Дата и время действия</summary>
    [Required] public DateTime CreatedAt { get; set; }
}

public sealed class ApplicationWorkflowCapabilitiesDto
{
    /// <summary>Может обновить отдел, ответственный подразделение и экспертную задачу</summary>
    [Required] public bool CanEditReviewMetadata { get; set; }

    /// <summary>Может передать начальнику отдела исследований и разработок</summary>
    [Required] public bool CanForwardToHeadOfResearch { get; set; }

    /// <summary>Может назначить нового руководителя проекта</summary>
    [Required] public bool CanForwardToProjectLeaders { get; set; }

    /// <summary>Может вернуть обратно в отдел специалистов</summary>
    [Required] public bool CanReturnToSic { get; set; }

    /// <summary>Может вернуть сводное заключение начальнику отдела исследований и разработок</summary>
    [Required] public bool CanReturnToHeadOfResearch { get; set; }

    /// <summary>Может отклонить необратимо</summary>
    [Required] public bool CanReject { get; set; }

    /// <summary>Может архивировать заявку</summary>
    [Required] public bool CanArchive { get; set; }

    /// <summary>Может восстановить заявку из архива в предыдущую этапную колонку</summary>
    [Required] public bool CanRestore { get; set; }

    /// <summary>Может создать одобрение</summary>
    [Required] public bool CanCreateApproval { get; set; }

    /// <summary>Может связать существующее одобрение</summary>
    [Required] public bool CanLinkApproval { get; set; }

    /// <summary>Может отменить связку одобрения</summary>
    [Required] public bool CanUnlinkApproval { get; set; }
}

public sealed class ApplicationProductGroupDto
{
    [Required] public int Id { get; set; }
    [Required] public string Name { get; set; }
}

public class ApplicationSubmissionListItemDto
{
    /// <summary>Id</summary>
    [Required] public Guid Id { get; set; }

    /// <summary>Номер заявки</summary>
    [Required] public string SubmissionNumber { get; set; }

    /// <summary>Идентификатор типа заявления</summary>
    [Required] public ApprovalTypeId ApprovalTypeId { get; set; }

    /// <summary>Подтип заявления об одобрении физического лица</summary>
    public string? PersonApprovalSubtype { get; set; }

    /// <summary>Lifecycle-статус заявления</summary>
    [Required] public ApplicationStatus Status { get; set; }

    /// <summary>Внутренний вид входящего заявления</summary>
    [Required] public ApplicationKind Kind { get; set; }

    /// <summary>Обработка ведётся как pro-bono или платно</summary>
    [Required] public ApplicationProcessingStage ProcessingStage { get; set; }

    /// <summary>Стадия внутреннего рассмотрения заявления</summary>
    [Required] public ApplicationReviewStage ReviewStage { get; set; }

    /// <summary>Заявитель — физлицо</summary>
    [Required] public int ApplicantPersonId { get; set; }

    /// <summary>Отображаемое имя заявителя</summary>
    [Required] public string ApplicantName { get; set; }

    /// <summary>Email заявителя</summary>
    public string? ApplicantEmail { get; set; }

    /// <summary>Компания заявителя</summary>
    public int? CompanyId { get; set; }
    /// <summary>Название компании заявителя</summary>
    public string? CompanyName { get; set; }

    /// <summary>Время отправки заявления</summary>
    [Required] public DateTime SubmittedAt { get; set; }

    /// <summary>Количество вложений</summary>
    [Required] public int AttachmentCount { get; set; }

    /// <summary>Идентификатор созданного или связанного одобрения</summary>
    public int? ProcessedApprovalId { get; set; }

    /// <summary>Номер одобрения projection-таблицы</summary>
    public string? ProcessedApprovalNumber { get; set; }

    /// <summary>Примечание о перенесённом одобрении</summary>
    public string? TransferredApprovalNote { get; set; }

    /// <summary>Название препарата</summary>
    public string? ProductName { get; set; }
    /// <summary>Для препаратов — группы препаратов</summary>
    [Required] public IReadOnlyList<ApplicationProductGroupDto> ProductGroups { get; set; } = [];

    /// <summary>Руководство к препарату</summary>
    public string? Guidelines { get; set; }

    /// <summary>Области специалиста</summary>
    public string? SpecialistAreas { get; set; }

    /// <summary>Начальник отдела исследований и разработок/отдела исследований и разработок, назначенный на заявку</summary>
    public int? AssignedHeadOfResearchId { get; set; }
    /// <summary>Начальник отдела исследований и разработок/отдела исследований и разработок, назначенный на заявку</summary>
    public string? AssignedHeadOfResearchName { get; set; }

    /// <summary>Количество назначенных руководителей проекта</summary>
    [Required] public int AssignedProjectLeaderCount { get; set; }

    /// <summary>Время назначения начальника отдела исследований и разработок</summary>
    public DateTime? AssignedAt { get; set; }

    /// <summary>Тип последнего workflow-действия.</summary>
    public ApplicationWorkflowEventType? LastWorkflowEventType { get; set; }

    /// <summary>Комментарий, переданный при создании/оперативной смене workflow-действия.</summary>
    public string? LatestWorkflowComment { get; set; }

    /// <summary>Время выполнения последнего workflow-действия.</summary>
    public DateTime? WorkflowUpdatedAt { get; set; }

    /// <summary>Имена назначенных руководителей проекта</summary>
    [Required] public IReadOnlyList<string> AssignedProjectLeaderNames { get; set; } = [];

    /// <summary>Время последнего оперативного направления начальнику отдела исследований и разработок</summary>
    public DateTime? LastForwardedAt { get; set; }

    /// <summary>Дата и время архивации заявки</summary>
    public DateTime? ArchivedAt { get; set; }

    /// <summary>Сотрудник РУ, архивировавший заявку</summary>
    public int? ArchivedByEmployeeId { get; set; }

    /// <summary>Отображаемое имя архивирующего сотрудника</summary>
    public string? ArchivedByEmployeeName { get; set; }
}

public class ApplicationSubmissionListParams
{
    public const int MinSkip = 0;
    public const int MinTake = 1;
    public const int MaxTake = 200;
    public const int MaxSearchLength = 200;

    public ApplicationStatus? Status { get; set; }

    /// <summary>Вид конкретной заявки.</summary>
    public ApplicationKind? Kind { get; set; }

    /// <summary>Обработка ведётся как pro-bono или платно</summary>
    public ApplicationProcessingStage? Stage { get; set; }

    /// <summary>Стадия внутреннего рассмотрения заявления</summary>
    public ApplicationReviewStage? ReviewStage { get; set; }

    /// <summary>Только возвращённые заявления</summary>
    public bool ReturnedOnly { get; set; }

    public ApprovalTypeId? ApprovalTypeId { get; set; }

    public string? Search { get; set; }

    public DateTime? FromDate { get; set; }

    public DateTime? ToDate { get; set; }

    public int Skip { get; set; }

    public int Take { get; set; } = 50;

    /// <summary>
    /// Server-derived role scope for application reads.
    /// Controllers and other adapters cannot provide this value.
    /// </summary>
    public ApplicationReadAccessScope AccessScope { get; set; } = ApplicationReadAccessScope.None;
}

public class ApplicationSubmissionListResultDto
{
    /// <summary>Всего заявлений</summary>
    [Required] public int Total { get; set; }

    /// <summary>Лист заявлений</summary>
    [Required] public IReadOnlyList<ApplicationSubmissionListItemDto> Items { get; set; } = [];
}
