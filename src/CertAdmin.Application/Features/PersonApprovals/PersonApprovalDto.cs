/*
 * Read model for one person approval, extending the shared ApprovalDto with the certified person,
 * employer, standard, level, scopes and invoice-info fields. Each related entity appears as an id
 * plus a nullable nested DTO, so a nested object can be null even when its id is set.
 */
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Features.Companies;
using CertAdmin.Application.Features.Lookup;
using CertAdmin.Application.Features.Persons;
using CertAdmin.Application.Features.ProductApprovals;

namespace CertAdmin.Application.Features.PersonApprovals;

public class PersonApprovalDto : ApprovalDto
{
    public int CertifiedPersonId { get; set; }
    public CertifiedPersonDto? CertifiedPerson { get; set; }

    public int? EmployerId { get; set; }
    public CompanyDto? Employer { get; set; }

    public int? StandardId { get; set; }
    public StandardDto? Standard { get; set; }

    public int? LevelId { get; set; }
    public LevelDto? Level { get; set; }

    public List<PersonApprovalScopeDto>? PersonApprovalScopes { get; set; }

    public int ApprovalDisciplineId { get; set; }
    /// <summary>
    /// Paired with MissingInvoiceInfoDate, which is nullable and may stay null.
    /// </summary>
    public bool MissingInvoiceInfo { get; set; }
    public DateTime? MissingInvoiceInfoDate { get; set; }
}
