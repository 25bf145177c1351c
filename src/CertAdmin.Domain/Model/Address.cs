/*
 * Declares Address as an empty class with no members or behaviour.
 */
namespace CertAdmin.Domain.Model;

public class Address;
