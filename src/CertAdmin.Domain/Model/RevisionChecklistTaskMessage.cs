namespace CertAdmin.Domain.Model;

public class RevisionChecklistTaskMessage;
