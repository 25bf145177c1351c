namespace CertAdmin.Domain.Model;

public class ApplicationInternalWorkflow;
