/*
 * Declares a member-less domain class, using the semicolon-bodied class form.
 */
namespace CertAdmin.Domain.Model;

public class ProductGroup;
