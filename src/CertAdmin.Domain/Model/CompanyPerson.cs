/*
 * Declares an empty domain class with no properties or methods of its own.
 */
namespace CertAdmin.Domain.Model;

public class CompanyPerson;
