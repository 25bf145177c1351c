using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.Applications.Processing;

/// <summary>Switches the new internal application workflow on; while it is off, its writes are refused.</summary>
public sealed class ApplicationInternalWorkflowOptions
{
    public bool EnableNewWorkflow { get; set; }
}

/// <summary>An employee who was given a workflow task, as the caller's query finds them.</summary>
public sealed record ApplicationWorkflowTaskRecipient(int EmployeeId, string Name, string? Email);

/// <summary>
/// E-mails the employees a workflow command gave a task, one message each. A recipient without an e-mail
/// address is skipped, and a failed send is logged: the command it follows stands.
/// </summary>
public sealed class ApplicationWorkflowTaskNotificationService(
    IApplicationWorkflowTaskRecipientQuery recipientQuery,
    IApplicationWorkflowEmailSender emailSender,
    ILogger<ApplicationWorkflowTaskNotificationService> logger)
{
    public async Task<int> NotifyAsync(Guid applicationId, IReadOnlyCollection<int> employeeIds, CancellationToken cancellationToken = default)
    {
        if (employeeIds.Count == 0)
        {
            return 0;
        }

        var sent = 0;
        foreach (var recipient in await recipientQuery.GetRecipientsAsync(applicationId, [.. employeeIds.Distinct()], cancellationToken))
        {
            if (string.IsNullOrWhiteSpace(recipient.Email))
            {
                continue;
            }

            try
            {
                await emailSender.SendAsync(new ApplicationWorkflowEmailMessage(applicationId, recipient.Name, recipient.Email), cancellationToken);
                sent++;
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                logger.LogWarning(exception, "Could not e-mail employee {EmployeeId} about a task on application {ApplicationId}.",
                    recipient.EmployeeId, applicationId);
            }
        }

        return sent;
    }
}
