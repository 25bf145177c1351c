/*
 * Holds one string constant per logging area, each shaped as Area:Subsystem so queries can select
 * a whole area by its leading part. Because these are const, the compiler copies each value into
 * every assembly that uses it, so a changed value only reaches callers that are rebuilt.
 */
namespace CertAdmin.Application.Logging;

/// <summary>
/// The <c>context</c> structured-log / metric tag values emitted by the API.
/// These string literals are the API's operational log contract: dashboards and alert queries
/// filter on the <c>context</c> property, so the values must stay stable.
/// </summary>
public static class LogContexts
{
    /// <summary>
    /// Every constant name is its value with the colon removed, for example ApiForwardedHeaders is
    /// "Api:ForwardedHeaders"; new entries should keep that pairing so names and values stay
    /// predictable.
    /// </summary>
    public const string ApiDiagnostics = "Api:Diagnostics";
    public const string ApiException = "Api:Exception";
    public const string ApiForwardedHeaders = "Api:ForwardedHeaders";
    public const string ApiWorker = "Api:Worker";
    public const string ApplicationFiles = "Application:Files";
    public const string ApplicationIntake = "Application:Intake";
    public const string ApplicationSubmission = "Application:Submission";
    public const string ApplicationWorkflow = "Application:Workflow";
    public const string ApprovalDocuments = "Approval:Documents";
    public const string ApprovalExpiry = "Approval:Expiry";
    public const string ApprovalIndexing = "Approval:Indexing";
    public const string ApprovalSnapshot = "Approval:Snapshot";
    public const string AuditConfig = "Audit:Config";
    public const string AuthCache = "Auth:Cache";
    public const string AuthEmployeeLookup = "Auth:EmployeeLookup";
    public const string AuthHealthCheck = "Auth:HealthCheck";
    public const string AuthProvisioning = "Auth:Provisioning";
    /// <summary>
    /// AuthAuthorization follows AuthProvisioning, so the list is not strictly alphabetical; member
    /// order has no effect on the values.
    /// </summary>
    public const string AuthAuthorization = "Auth:Authorization";
    public const string DataCompany = "Data:Company";
    public const string DataControlFee = "Data:ControlFee";
    public const string DataDiscipline = "Data:Discipline";
    public const string DataEmailRecipient = "Data:EmailRecipient";
    public const string DataEmployee = "Data:Employee";
    public const string DataPerson = "Data:Person";
    public const string DataPersonApproval = "Data:PersonApproval";
    public const string DataProductApproval = "Data:ProductApproval";
    public const string DataProject = "Data:Project";
    /// <summary>
    /// Environment is the only value without a colon, so splitting on it yields a single segment
    /// and no subsystem part.
    /// </summary>
    public const string Environment = "Environment";
    /// <summary>
    /// Messaging and Notification are separate areas, so filtering on one area's prefix never
    /// returns the other's events.
    /// </summary>
    public const string MessagingApprovalUpdate = "Messaging:ApprovalUpdate";
    public const string MessagingCacheInvalidation = "Messaging:CacheInvalidation";
    public const string NotificationAccessRequest = "Notification:AccessRequest";
    public const string NotificationDelivery = "Notification:Delivery";
    public const string NotificationForwarding = "Notification:Forwarding";
    public const string NotificationHolderChecklist = "Notification:HolderChecklist";
    public const string NotificationPerson = "Notification:Person";
    public const string NotificationProduct = "Notification:Product";
    public const string NotificationRevisionChecklist = "Notification:RevisionChecklist";
    public const string NotificationSendgrid = "Notification:Sendgrid";
    public const string NotificationTemplate = "Notification:Template";
    public const string NotificationTemplateEditor = "Notification:TemplateEditor";
    public const string OutboxDispatcher = "Outbox:Dispatcher";
    public const string StorageFileShare = "Storage:FileShare";
    public const string StorageMigration = "Storage:Migration";
}
