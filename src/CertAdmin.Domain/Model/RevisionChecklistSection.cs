namespace CertAdmin.Domain.Model;

public class RevisionChecklistSection;
