namespace CertAdmin.Application.Common.Runtime;

/// <summary>
/// Provides the deterministic local-time business day used by this product.
/// </summary>
public interface IBusinessClock
{
    DateTime Now { get; }
    DateTime Today { get; }
    /// <summary>
    /// Use for absolute timestamps. Now and Today give the local business-day time.
    /// </summary>
    DateTime UtcNow { get; }
}
