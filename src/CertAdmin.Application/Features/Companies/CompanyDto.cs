namespace CertAdmin.Application.Features.Companies;

/// <summary>
/// A company as other DTOs carry it (an employee's company, a person's employer); the caller's queries fill it.
/// </summary>
public class CompanyDto;
