/*
 * Declares ProductApprovalComment as an empty class with no members or behaviour.
 */
namespace CertAdmin.Domain.Entities;

public class ProductApprovalComment;
