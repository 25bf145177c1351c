/*
 * An empty domain class; nothing on it yet carries state or behaviour.
 */
namespace CertAdmin.Domain.Model;

public class ProductStandard;
