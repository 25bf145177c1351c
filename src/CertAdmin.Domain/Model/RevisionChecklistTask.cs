namespace CertAdmin.Domain.Model;

public class RevisionChecklistTask;
