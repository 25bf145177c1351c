/*
 * Builds the dashboard's expiring-approval lists for the current employee. It resolves the
 * employee's report scope first and returns an empty response when the employee may not read it.
 * Otherwise it loads rows for the scope's project leader from today onward, maps each row to a
 * display item, and also returns the subset that expires within one month.
 */
using System;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.Reports;

public sealed record DashboardExpiringApprovalRow(
  int ApprovalId,
  ApprovalTypeId ApprovalTypeId,
  string ApprovalTypeCode,
  string Number,
  string Name,
  string ApprovalOfficerName,
  DateTime? ValidToDate);

public sealed class DashboardExpiringApprovalService
{
  private readonly IDashboardExpiringApprovalQuery _dataAccess;
  private readonly Authentication.ICurrentEmployeeResolver _currentEmployeeResolver;
  private readonly TimeProvider _timeProvider;

  public DashboardExpiringApprovalService(
    IDashboardExpiringApprovalQuery dataAccess,
    Authentication.ICurrentEmployeeResolver currentEmployeeResolver,
    TimeProvider? timeProvider = null) {
    _dataAccess = dataAccess;
    _currentEmployeeResolver = currentEmployeeResolver;
    // With no provider given, the system clock is used; passing one lets the reference date be
    // fixed.
    _timeProvider = timeProvider ?? TimeProvider.System;
  }

  /// <summary>
  /// Both a failure and an empty result come back as an empty response, so callers of this method
  /// cannot tell them apart.
  /// </summary>
  public async Task<DashboardExpiringApprovalsResponseDto> GetDashboardExpiringApprovalsAsync(
    CancellationToken cancellationToken = default) {
    var result = await GetDashboardExpiringApprovalsResultAsync(cancellationToken);
    return result is Common.Results.Result<DashboardExpiringApprovalsResponseDto>.Succeeded success
      ? success.Value
      : new DashboardExpiringApprovalsResponseDto();
  }

  public async Task<Common.Results.Result<DashboardExpiringApprovalsResponseDto>> GetDashboardExpiringApprovalsResultAsync(
    CancellationToken cancellationToken = default) {
    var scopeResult = await DashboardReportScopeResolver.ResolveAsync(_currentEmployeeResolver, cancellationToken);
    // A scope failure is passed on unchanged, wrapped in this method's result type.
    if (scopeResult is Common.Results.Result<DashboardReportScope>.Failed failure)
      return new Common.Results.Result<DashboardExpiringApprovalsResponseDto>.Failed(failure.Failure);

    // The Failed case has already returned, so the value is taken as present.
    var scope = scopeResult.Value!;
    // Missing read rights give a success with empty lists, not a failure.
    if (!scope.CanRead)
      return Common.Results.Result.Success(new DashboardExpiringApprovalsResponseDto());

    // The time of day is dropped, so the query and the cutoff both use local midnight.
    var today = _timeProvider.GetLocalNow().DateTime.Date;
    // AddMonths clamps to the end of the month, so the 31st followed by a 30-day month gives the
    // 30th.
    var oneMonthCutoff = today.AddMonths(1);
    var rows = await _dataAccess.GetDashboardExpiringApprovalRowsAsync(
      scope.ProjectLeaderEmployeeId,
      today,
      cancellationToken);

    var items = rows.Select(Map).ToList();

    return Common.Results.Result.Success(new DashboardExpiringApprovalsResponseDto {
      OneMonth = items.Where(row => row.ValidToDate is { } value && value < oneMonthCutoff).ToList(),
      NineMonths = items
    });
  }

  /// <summary>
  /// Null strings from the row become empty strings, so the DTO never carries null text.
  /// </summary>
  private static DashboardExpiringApprovalItemDto Map(DashboardExpiringApprovalRow row) => new() {
    ApprovalId = row.ApprovalId,
    Type = FormatDashboardApprovalType(row.ApprovalTypeId, row.ApprovalTypeCode),
    Number = row.Number ?? string.Empty,
    Name = row.Name ?? string.Empty,
    ApprovalOfficerName = row.ApprovalOfficerName ?? string.Empty,
    ValidToDate = row.ValidToDate
  };

  /// <summary>
  /// Six known types map to fixed codes; any other value uses the row's own code, or an empty
  /// string if that is null.
  /// </summary>
  private static string FormatDashboardApprovalType(ApprovalTypeId approvalTypeId, string? fallbackCode) =>
    approvalTypeId switch {
      ApprovalTypeId.Individual => "TG",
      ApprovalTypeId.Special => "PS",
      ApprovalTypeId.Experience => "ETA",
      ApprovalTypeId.SpecialHalf => "CPR",
      ApprovalTypeId.Occasional => "NGS",
      ApprovalTypeId.Monthly => "MS",
      _ => fallbackCode ?? string.Empty
    };
}
