/*
 * Declares an empty class with no members or behaviour.
 */
namespace CertAdmin.Domain.Model;

public class ApprovalStandard;
