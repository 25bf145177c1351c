namespace CertAdmin.Application.Common.Contracts;

/// <summary>
/// An approval linked to a project, person or checklist. The caller's queries fill it; this layer reads no member.
/// </summary>
public class ApprovalDto;
