namespace CertAdmin.Domain.Model;

/// <summary>
/// A company's place in the company tree: its id and its parent's.
/// </summary>
public sealed record CompanyParentNode(int Id, int? ParentId);
