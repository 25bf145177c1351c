namespace CertAdmin.Domain.Model;

public class Company;
