/*
 * Immutable records that carry revision checklist entry data: file contents with names and types,
 * storage keys for stored or deleted files, and the notification emails returned alongside one or
 * many created entries.
 */
using Microsoft.Extensions.Logging;
using System.Net.Mail;

namespace CertAdmin.Application.Features.RevisionChecklists;

public record RevisionChecklistMessageFileResult(Stream Content,string FileName,string FileType);

public sealed record RevisionChecklistEntryFileMetadata(
    string FileName,
    string ContentType,
    string StorageKey,
    byte[] FileData);

public sealed record RevisionChecklistNotificationEmail(
    string Name,
    string Email,
    string ApprovalLabel,
    string ApprovalName,
    string ActorDisplayName,
    string NoteSnippet,
    string AuthorEmail);

public sealed record RevisionChecklistEntryCreateResult(
    RevisionChecklistTaskMessageDto Entry,
    IReadOnlyList<RevisionChecklistNotificationEmail> NotificationEmails);

public sealed record RevisionChecklistEntriesCreateResult(
    IReadOnlyList<RevisionChecklistTaskMessageDto> Entries,
    IReadOnlyList<RevisionChecklistNotificationEmail> NotificationEmails);


/// <summary>
/// Record equality compares FileData by array reference rather than by contents, so two instances
/// holding identical bytes are not equal.
/// </summary>
public sealed record RevisionChecklistEntryFileStorageMetadata(
    string StorageKey,
    string FileName,
    string FileType,
    byte[] FileData);

public sealed record RevisionChecklistDeletedEntry(
    string StorageKey);
