/*
 * Validates and applies control-fee changes through IControlFeeRepository. Creating and updating
 * an approval fee share ValidateApprovalFee, and only then reach the repository; a null update
 * result becomes NotFound. The percentage increase loads eligible projects, records each old fee
 * as a history row stamped with local time, rewrites the fee in memory, and hands projects,
 * history and percentage to the repository in one save call.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.Projects;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.Logging;

namespace CertAdmin.Application.Features.ControlFees;

/// <summary>
/// Command-style operations that adjust control fees:
/// <list type="bullet">
///   <item><description>Creating or updating an approval-specific control fee rule.</description></item>
///   <item><description>Increasing fees by a percentage across all eligible projects.</description></item>
/// </list>
/// </summary>
public sealed class ControlFeeMutationService
{
    private IControlFeeRepository _controlFeeRepository;
    private TimeProvider _timeProvider;
    
    public ControlFeeMutationService(IControlFeeRepository repository, TimeProvider timeProvider)
    {
        _controlFeeRepository = repository;
        _timeProvider = timeProvider;
    }
    
    public async Task<Result<ApprovalFeeDto>> AddControlFeeAsync(ApprovalFeeCreateUpdateDto controlFeeUpdateDto, CancellationToken cancellationToken)
    {
        var validationError = ValidateApprovalFee(controlFeeUpdateDto);
        if (validationError is not null)
        {
            return Result.ValidationFailed<ApprovalFeeDto>(validationError);
        }

        var created = await _controlFeeRepository.CreateApprovalFeeAsync(controlFeeUpdateDto, cancellationToken);
        return Result.Success(created);
    }

    public async Task<Result<ApprovalFeeDto>> UpdateApprovalFeeAsync(int id, ApprovalFeeCreateUpdateDto approvalFeeUpdateDto, CancellationToken cancellationToken)
    {
        var validationError = ValidateApprovalFee(approvalFeeUpdateDto);
        if (validationError is not null)
        {
            return Result.ValidationFailed<ApprovalFeeDto>(validationError);
        }

        var projectDto = await _controlFeeRepository.UpdateApprovalFeeAsync(id, approvalFeeUpdateDto, cancellationToken);

        // The repository returns null when no fee has this id, which is reported as NotFound
        // rather than thrown.
        return projectDto is null
            ? Result.NotFound<ApprovalFeeDto>($"ApprovalFee with ID {id} not found.")
            : Result.Success(projectDto);
    }

    public async Task<Result<List<ProjectDto>>> IncreaseControlFeeAsync(int percentage, CancellationToken cancellationToken)
    {
        // Accepts 1 to 100 inclusive; zero, negatives and anything above 100 are rejected before
        // any data is loaded.
        if (percentage is <= 0 or > 100)
        {
            return Result.ValidationFailed<List<ProjectDto>>("Prosentsats må være mellom 1 og 100.");
        }

        // Snapshot the current state of every eligible project.
        var eligibleProjects = await _controlFeeRepository.GetProjectsEligibleForFeeIncreaseAsync(cancellationToken);

        var history = new List<HistoricalControlFeeDto>(eligibleProjects.Count);
        foreach (var project in eligibleProjects)
        {
            // A project with no fee counts as 0, so it stays 0 after the increase but still gets a
            // history row.
            var previousFee = project.ControlFee ?? 0;
            history.Add(new HistoricalControlFeeDto
            {
                ProjectId = project.Id,
                ControlFee = previousFee,
                ValidToDate = _timeProvider.GetLocalNow().DateTime
            });
            // Dividing by 100.0 keeps the maths in double; integer division would make 10/100
            // zero. Example: 1250 at 10% gives 1375. Math.Round rounds halves to even, so 2.5
            // becomes 2. The list changed here is the same one saved below.
            project.ControlFee = (int)Math.Round(previousFee * (1 + percentage / 100.0));
        }

        var updatedProjects = await _controlFeeRepository.SaveFeeIncreaseAsync(eligibleProjects, history, percentage, cancellationToken);
        return Result.Success(updatedProjects);
    }

    /// <summary>
    /// Returns the message of the first failing rule, checked in the order type, fee, interval, or
    /// null when all pass.
    /// </summary>
    private static string? ValidateApprovalFee(ApprovalFeeCreateUpdateDto dto)
    {
        // The default check catches an unset type; IsDefined rejects numbers outside the enum's
        // named members.
        if (dto.ApprovalTypeId == default || !Enum.IsDefined(dto.ApprovalTypeId))
        {
            return "Godkjenningstype må være valgt.";
        }

        if (dto.Fee <= 0)
        {
            return "Gebyr må være større enn 0.";
        }

        if (dto.Interval <= 0)
        {
            return "Intervall må være større enn 0.";
        }

        return null;
    }
}
