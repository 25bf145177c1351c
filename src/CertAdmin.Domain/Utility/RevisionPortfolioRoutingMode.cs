namespace CertAdmin.Domain.Utility;

public enum RevisionPortfolioRoutingMode
{
}
