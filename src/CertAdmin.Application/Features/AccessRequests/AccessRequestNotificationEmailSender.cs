/*
 * Sends the e-mails that tell people an access request was granted or rejected. Each public method
 * picks a template key, a recipient and merge data, then the shared SendAsync looks up the stored
 * Sendgrid template mapping for that key, reads the subject of that template version from Sendgrid
 * and hands everything to the email service. A missing mapping, a failed subject read or a blank
 * subject each logs a warning and returns without sending, so callers get no error back. The class
 * is partial because its logging methods are generated from the LoggerMessage attributes.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Email;
using CertAdmin.Application.Features.EmailTemplateEditor;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;



namespace CertAdmin.Application.Features.AccessRequests;

public sealed partial class AccessRequestNotificationEmailSender
{
    /// <summary>
    /// Keys looked up in the template repository; each key must have a stored mapping, or its mail
    /// is never sent.
    /// </summary>
    private const string GrantedTemplateKey = "AccessRequestGranted";
    private const string RejectedTemplateKey = "AccessRequestRejected";

    private readonly IEmailTemplateRepository _templateRepository;
    private readonly ISendgridTemplateClient _sendgridTemplateClient;
    private readonly IEmailService _emailService;
    private readonly ILogger<AccessRequestNotificationEmailSender> _logger;

    public AccessRequestNotificationEmailSender(
        IEmailTemplateRepository templateRepository,
        ISendgridTemplateClient sendgridTemplateClient,
        IEmailService emailService,
        ILogger<AccessRequestNotificationEmailSender> logger)
    {
        _templateRepository = templateRepository;
        _sendgridTemplateClient = sendgridTemplateClient;
        _emailService = emailService;
        _logger = logger;
    }

    /// <summary>
    /// Sends the "access granted" mail to the person the access was requested for.
    /// </summary>
    public async Task SendGrantedAsync(AccessRequestDto request, CancellationToken cancellationToken = default)
    {
        // RequestedEmail is not checked for blanks here, unlike the requester address in
        // SendRejectedAsync; the template receives only the name key, set to RequestedName.
        await SendAsync(
            GrantedTemplateKey,
            request.RequestedEmail,
            request.RequestedName,
            new Dictionary<string, string> { ["name"] = request.RequestedName },
            cancellationToken);
    }

    /// <summary>
    /// Sends the "access rejected" mail to the person who submitted the request.
    /// Uses the requester's e-mail address rather than that of the person
    /// the access was requested for.
    /// </summary>
    public async Task SendRejectedAsync(AccessRequestDto request, CancellationToken cancellationToken = default)
    {
        // Whitespace counts as missing; the request is logged by its Id and no template lookup
        // takes place.
        if (string.IsNullOrWhiteSpace(request.RequestedByEmail))
        {
            LogNoRequesterEmail(_logger, request.Id);
            return;
        }

        await SendAsync(
            RejectedTemplateKey,
            request.RequestedByEmail,
            request.RequestedByName,
            new Dictionary<string, string>
            {
                ["name"] = request.RequestedByName,
                ["decisionNote"] = request.DecisionNote ?? string.Empty
            },
            cancellationToken);
    }

    private async Task SendAsync(
        string templateKey,
        string toMail,
        string toName,
        Dictionary<string, string> data,
        CancellationToken cancellationToken)
    {
        // The mapping supplies both the Sendgrid template id and the version id; without it
        // nothing is fetched or sent.
        EmailTemplateSummaryDto? mapping = await _templateRepository.GetByKeyAsync(templateKey, cancellationToken);
        if (mapping is null)
        {
            LogNoMapping(_logger, templateKey);
            return;
        }

        Result<SendgridTemplateVersion> metaResult = await _sendgridTemplateClient.GetTemplateVersionAsync(
            mapping.SendgridTemplateId,
            mapping.SendgridVersionId,
            cancellationToken);
        // Pattern-matches the Failed case and puts its detail in the warning; past this check,
        // Value is read as a successful result.
        if (metaResult is Result<SendgridTemplateVersion>.Failed metaFailure)
        {
            LogSubjectReadFailed(_logger, templateKey, metaFailure.Failure.Detail);
            return;
        }

        // The subject comes from the Sendgrid template version and not from local storage, so an
        // empty subject there blocks the mail.
        if (string.IsNullOrWhiteSpace(metaResult.Value.Subject))
        {
            LogSubjectMissing(_logger, templateKey);
            return;
        }

        // Only the template id is passed on here; the version id was used solely to read the
        // subject.
        MailSendOutcome sent = await _emailService.SendTemplateMailAsync(
            toMail,
            toName,
            new EmailTemplateMessageOptions(metaResult.Value.Subject, mapping.SendgridTemplateId)
            {
                Data = data
            },
            bypassDeliveryOverride: false,
            cancellationToken);
        // Only a Sent outcome is logged; any other outcome returns silently.
        if (sent == MailSendOutcome.Sent)
        {
            LogSent(_logger, templateKey, toMail);
        }
    }

    /// <summary>
    /// Event ids 2201 to 2205 give each outcome of this class its own id in the logs.
    /// </summary>
    [LoggerMessage(
        EventId = 2201,
        Level = LogLevel.Warning,
        Message = "No EmailTemplateMapping for access request mail {Key}; nothing sent")]
    private static partial void LogNoMapping(ILogger logger, string key);

    [LoggerMessage(
        EventId = 2202,
        Level = LogLevel.Warning,
        Message = "Could not read the Sendgrid subject for access request mail {Key} ({Reason}); nothing sent")]
    private static partial void LogSubjectReadFailed(ILogger logger, string key, string reason);

    [LoggerMessage(
        EventId = 2203,
        Level = LogLevel.Warning,
        Message = "Sendgrid has no subject for access request mail {Key}; nothing sent")]
    private static partial void LogSubjectMissing(ILogger logger, string key);

    [LoggerMessage(
        EventId = 2204,
        Level = LogLevel.Information,
        Message = "Sent access request mail {Key} to {Email}")]
    private static partial void LogSent(ILogger logger, string key, string email);

    [LoggerMessage(
        EventId = 2205,
        Level = LogLevel.Warning,
        Message = "Access request {RequestId} was rejected but has no requester e-mail; nothing sent")]
    private static partial void LogNoRequesterEmail(ILogger logger, Guid requestId);
}
