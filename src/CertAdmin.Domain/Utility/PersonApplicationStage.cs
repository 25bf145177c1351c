namespace CertAdmin.Domain.Utility;

public enum PersonApplicationStage
{
}
