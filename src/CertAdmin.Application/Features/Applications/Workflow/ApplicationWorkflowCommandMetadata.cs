
/*
 * Immutable value record pairing an integer expected workflow version with a client operation
 * Guid.
 */
namespace CertAdmin.Application.Features.Applications.Workflow;

/// <summary>
/// Equality compares both values, so identical pairs are equal instances.
/// </summary>
public sealed record ApplicationWorkflowCommandMetadata(int ExpectedWorkflowVersion, Guid ClientOperationId);
