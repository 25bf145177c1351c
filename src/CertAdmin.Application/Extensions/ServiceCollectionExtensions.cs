using CertAdmin.Application.Authentication;
using CertAdmin.Application.Features.Dashboard;
using CertAdmin.Application.Features.Employees;
using CertAdmin.Application.Features.EmailTemplateEditor;
using CertAdmin.Application.Features.Approvals.ExpireApprovals;
using CertAdmin.Application.Features.Admin;
using CertAdmin.Application.Features.AdminDiagnostics;
using CertAdmin.Application.Features.Addresses;
using CertAdmin.Application.Features.ApprovalDisciplines;
using CertAdmin.Application.Features.AccessRequests;
using CertAdmin.Application.Features.ApprovalSnapshots;
using CertAdmin.Application.Features.ApprovalSnapshots.CreateMonthlyApprovalSnapshots;
using CertAdmin.Application.Features.AuditEvents;
using CertAdmin.Application.Features.Companies;
using CertAdmin.Application.Features.ControlFees;
using CertAdmin.Application.Features.Documents;
using CertAdmin.Application.Features.Documents.PublishDocument;
using CertAdmin.Application.Features.FollowUps;
using CertAdmin.Application.Features.GridViewTemplates;
using CertAdmin.Application.Features.Lookup;
using CertAdmin.Application.Features.Notifications;
using CertAdmin.Application.Features.PersonApprovals;
using CertAdmin.Application.Features.Persons;
using CertAdmin.Application.Features.Projects;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.ProductApprovals.ApprovalControl;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Application.Features.ProductApprovals.CreateProductApproval;
using CertAdmin.Application.Features.ProductApprovals.UpdateProductApproval;
using CertAdmin.Application.Features.ProductGroups;
using CertAdmin.Application.Features.Reports;
using CertAdmin.Application.Features.RevisionChecklists;
using CertAdmin.Application.Features.RevisionChecklists.CreateRevisionChecklistEntries;
using CertAdmin.Application.Features.RolePageSettings;
using CertAdmin.Application.Features.Users;
using CertAdmin.Application.Features.Applications.ApprovalHandoff;
// using CertAdmin.Application.Features.Applications.FollowUp; // pending: application workflow
using CertAdmin.Application.Features.Applications.PersonApplications;
using CertAdmin.Application.Features.Applications.Processing;
using CertAdmin.Application.Features.Applications.Workflow;
using CertAdmin.Application.Features.Applications;
using CertAdmin.Application.Features.WordList;
using CertAdmin.Application.Common.Outbox;
using CertAdmin.Application.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace CertAdmin.Application;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddApplication(this IServiceCollection services)
    {
        services.AddSingleton<IProductApprovalIndexingQueue, ProductApprovalIndexingQueue>();
        services.AddScoped<ProductApprovalIndexingProcessor>();
        services.AddScoped<DocumentMigrationService>();
        services.AddScoped<DocumentMigrationStatusService>();
        services.AddScoped<IAuthorizationEmployeeContextService, AuthorizationEmployeeContextService>();
        services.AddScoped<EmployeeRoleAssignmentPolicy>();
        services.AddScoped<RevisionChecklistNotificationEmailSender>();
        services.AddScoped<AdditionalEmailRecipientMutationService>();
        services.AddScoped<AdminDiagnosticsService>();
        services.AddScoped<CreateInitialApprovalSnapshotOperation>();
        services.AddScoped<AddressMutationService>();
        services.AddScoped<ApprovalDisciplineMutationService>();
        services.AddScoped<AuditEventFeedService>();
        services.AddScoped<CompanyMutationService>();
        services.AddScoped<ControlFeeMutationService>();
        services.AddScoped<PublishedDocumentFileReadService>();
        services.AddScoped<DocumentUrlPublicationService>();
        services.AddScoped<PublishedDocumentDeletionService>();
        services.AddScoped<EmployeeDetailsService>();
        services.AddScoped<FollowUpReadService>();
        services.AddScoped<FollowUpMutationService>();
        services.AddScoped<FollowUpBulkCreationService>();
        services.AddScoped<FollowUpBulkUpdateService>();
        services.AddScoped<ScopeMutationService>();
        services.AddScoped<PersonApprovalDetailsService>();
        services.AddScoped<PersonApprovalCreationService>();
        services.AddScoped<PersonApprovalUpdateService>();
        services.AddScoped<PersonApprovalHistoryService>();
        services.AddScoped<PersonApprovalNumberService>();
        services.AddScoped<PersonDetailsService>();
        services.AddScoped<PersonMutationService>();
        services.AddScoped<PersonPhotoReadService>();
        services.AddScoped<PersonPhotoMutationService>();
        services.AddScoped<PersonProvisioningMutationService>();
        services.AddScoped<ProductApprovalCoverageMutationService>();
        services.AddScoped<ProductApprovalDuplicateMutationService>();
        services.AddScoped<ProductApprovalGtinMutationService>();
        services.AddScoped<ProductApprovalNobbMutationService>();
        services.AddScoped<ProductApprovalNrfMutationService>();
        services.AddScoped<ProductApprovalDetailsService>();
        services.AddScoped<ProductApprovalNumberHintService>();
        services.AddScoped<CreateProductApprovalUseCase>();
        services.AddScoped<UpdateProductApprovalUseCase>();
        services.AddScoped<ProductStandardMutationService>();
        services.AddScoped<ProductGroupMutationService>();
        services.AddScoped<ProductGroupApprovalUsageService>();
        services.AddScoped<ProductGroupCategorySummaryService>();
        services.AddScoped<ProjectDetailsService>();
        services.AddScoped<ProjectApprovalRelationshipService>();
        services.AddScoped<ProjectMutationService>();
        services.AddScoped<AllValidApprovalsPerYearService>();
        services.AddScoped<RevisionChecklistEntryReadService>();
        services.AddScoped<RevisionChecklistReadService>();
        services.AddScoped<RevisionChecklistMutationService>();
        services.AddScoped<RevisionChecklistStateService>();
        services.AddScoped<RevisionChecklistAccessGuard>();
        services.AddScoped<RevisionChecklistTemplateReadService>();
        services.AddScoped<RevisionChecklistTemplateMutationService>();
        services.AddScoped<CurrentUserReadService>();
        services.AddScoped<CurrentUserAuthCacheInvalidationService>();
        services.AddScoped<SearchWordValidationService>();
        services.AddScoped<SearchWordMutationService>();
        services.AddSingleton<IUserAuthCacheInvalidationService, UserAuthCacheInvalidationService>();
        services.AddScoped<AdministratorDashboardHomeRoleBuilder>();
        services.AddScoped<SicDashboardHomeRoleBuilder>();
        services.AddScoped<ProjectLeaderDashboardHomeRoleBuilder>();
        services.AddScoped<HeadOfResearchDashboardHomeRoleBuilder>();
        services.AddScoped<PersonCertificationDashboardHomeRoleBuilder>();
        services.AddScoped<ApplicationSubmissionReadService>();
        services.AddScoped<ApplicationSubmissionMutationService>();
        services.AddScoped<ApplicationReviewWorkflowService>();
        services.AddScoped<ApplicationExportService>();
        services.AddScoped<ApplicationApprovalPrefillService>();
        services.AddScoped<ApplicationFileReadService>();
        // services.AddScoped<ApplicationWorkflowReadService>(); // pending: application workflow
        // services.AddScoped<ApplicationWorkflowTaskNotificationService>(); // pending: application workflow
        // services.AddScoped<IApplicationWorkflowCommandService, ApplicationWorkflowCommandService>(); // pending: application workflow
        // services.AddScoped<IApplicationInternalWorkflowProcessor, ApplicationInternalWorkflowProcessor>(); // pending: application workflow
        // services.AddScoped<ApplicationInternalFileService>(); // pending: application workflow
        services.AddScoped<CreateApprovalFromApplicationUseCase>();
        // services.AddScoped<PersonApplicationReadService>(); // pending: person applications
        // services.AddScoped<PersonApplicationCommandService>(); // pending: person applications
        // services.AddScoped<PersonApplicationIntakeProcessor>(); // pending: person applications
        services.AddScoped<AccessRequestReviewService>();
        services.AddScoped<AccessRequestNotificationEmailSender>();
        services.AddScoped<CompanyContactManagementService>();
        services.AddScoped<EmployeeProfileMutationService>();
        services.AddScoped<GridViewTemplateReadService>();
        services.AddScoped<GridViewTemplateMutationService>();
        services.AddScoped<RolePageSettingsService>();
        services.AddScoped<PublishDocumentUseCase>();
        services.AddScoped<FileUploadService>();
        services.AddScoped<ProductApprovalNotificationProcessingService>();
        services.AddScoped<PersonApprovalNotificationProcessingService>();
        services.AddScoped<ExpireApprovalsUseCase>();
        services.AddScoped<CreateMonthlyApprovalSnapshotsUseCase>();
        services.AddScoped<ProductApprovalRevisionPortfolioWorkflowService>();
        services.AddScoped<UpdateProductApprovalRevisionPortfolioUseCase>();
        services.AddScoped<ApprovalControlUseCase>();
        services.AddScoped<ProductApprovalSearchIndexMaintenanceService>();
        services.AddScoped<RevisionChecklistDeletionService>();
        services.AddScoped<RevisionChecklistEntryMutationService>();
        services.AddScoped<HolderChecklistMessageNotificationService>();
        services.AddScoped<RevisionChecklistReminderService>();
        services.AddScoped<CreateRevisionChecklistEntriesUseCase>();
        services.AddScoped<RevisionPortfolioFiveYearChecklistCreationService>();
        services.AddScoped<RevisionPortfolioChecklistTemplateCreationService>();
        services.AddScoped<RevisionPortfolioChecklistCreationService>();
        services.AddScoped<IRevisionPortfolioChecklistCreationService>(provider =>
            provider.GetRequiredService<RevisionPortfolioChecklistCreationService>());
        services.AddScoped<DashboardHomeCompositionService>();
        services.AddScoped<ProjectLeaderRevisionListService>();
        services.AddScoped<ProjectLeaderRecentActivityService>();
        services.AddScoped<LatestPublishedApprovalReadService>();
        services.AddScoped<DashboardExpiringApprovalService>();
        services.AddScoped<CurrentUserNotificationManagementService>();
        services.AddScoped<ApprovalTestMailService>();
        services.AddScoped<EmailTemplateReadService>();
        services.AddScoped<EmailTemplateMutationService>();
        services.AddScoped<NotificationEmailTemplateResolver>();

        return services;
    }
}
