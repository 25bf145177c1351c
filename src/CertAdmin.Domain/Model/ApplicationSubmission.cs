namespace CertAdmin.Domain.Model;

public class ApplicationSubmission;
