/*
 * Declares ProductApprovalProduct as an empty class with no members or behaviour.
 */
namespace CertAdmin.Domain.Entities;

public class ProductApprovalProduct;
