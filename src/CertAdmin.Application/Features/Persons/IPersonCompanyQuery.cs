/*
 * Lists the persons linked to one company, by company id.
 */
namespace CertAdmin.Application.Features.Persons;

public interface IPersonCompanyQuery
{
    Task<List<PersonForCompanyDto>> GetPersonsForCompanyAsync(int companyId, CancellationToken cancellationToken);
}
