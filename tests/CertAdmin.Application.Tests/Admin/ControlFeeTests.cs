/*
 * Tests the control fee mutation service: validation of approval fee rules before any repository
 * write, not-found handling on update, and a percentage increase applied to the eligible projects.
 * The repository is a substitute and the clock is a FakeTimeProvider fixed at one instant, so the
 * history rows can be checked for that exact time.
 */
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ControlFees;
using CertAdmin.Application.Features.Projects;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Time.Testing;

namespace CertAdmin.Application.Tests.Admin;

public class ControlFeeTests
{
    private readonly IControlFeeRepository repository = Substitute.For<IControlFeeRepository>();
    private readonly FakeTimeProvider clock = new(new DateTimeOffset(2026, 3, 1, 8, 0, 0, TimeSpan.Zero));

    private ControlFeeMutationService Service => Composition.Resolve<ControlFeeMutationService>(services => services
        .AddSingleton(repository)
        .AddSingleton<TimeProvider>(clock));

    /// <summary>
    /// Returns a valid fee rule by default. Each theory case overrides one argument to make the
    /// rule invalid.
    /// </summary>
    private static ApprovalFeeCreateUpdateDto Fee(ApprovalTypeId type = ApprovalTypeId.TE, int fee = 1000, int interval = 12) =>
        new() { ApprovalTypeId = type, Fee = fee, Interval = interval, PriceCode = "K1", Description = "Kontroll" };

    [Fact]
    public async Task Add_saves_a_valid_fee_rule()
    {
        var dto = Fee();
        repository.CreateApprovalFeeAsync(dto, Arg.Any<CancellationToken>()).Returns(new ApprovalFeeDto());

        Assert.IsType<Result<ApprovalFeeDto>.Succeeded>(await Service.AddControlFeeAsync(dto, default));
    }

    [Theory]
    [InlineData(default(ApprovalTypeId), 1000, 12, "Godkjenningstype må være valgt.")]
    [InlineData((ApprovalTypeId)999, 1000, 12, "Godkjenningstype må være valgt.")]
    [InlineData(ApprovalTypeId.TE, 0, 12, "Gebyr må være større enn 0.")]
    [InlineData(ApprovalTypeId.TE, 1000, 0, "Intervall må være større enn 0.")]
    public async Task A_fee_rule_needs_a_chosen_type_a_positive_fee_and_a_positive_interval(
        ApprovalTypeId type, int fee, int interval, string message)
    {
        var result = await Service.UpdateApprovalFeeAsync(1, Fee(type, fee, interval), default);

        Assert.Equal(message, Assert.IsType<Result<ApprovalFeeDto>.Failed>(result).Failure.Detail);
        // Validation must fail before the repository is asked to update.
        await repository.DidNotReceiveWithAnyArgs().UpdateApprovalFeeAsync(default, default!, default);
    }

    [Fact]
    public async Task Update_of_an_unknown_rule_is_not_found()
    {
        // Nothing is stubbed for id 4, and the service is expected to report that as not found.
        var result = await Service.UpdateApprovalFeeAsync(4, Fee(), default);

        Assert.IsType<ResultFailure.NotFoundFailure>(Assert.IsType<Result<ApprovalFeeDto>.Failed>(result).Failure);
    }

    [Fact]
    public async Task Increase_raises_each_fee_and_writes_the_old_fee_to_history()
    {
        // One project with a fee of 1000 and one with no fee, to show that a null fee is treated
        // as 0.
        var projects = new List<Project> { new() { Id = 1, ControlFee = 1000 }, new() { Id = 2, ControlFee = null } };
        repository.GetProjectsEligibleForFeeIncreaseAsync(Arg.Any<CancellationToken>()).Returns(projects);
        IReadOnlyCollection<HistoricalControlFeeDto>? history = null;
        // Arg.Do captures the history rows saved with the raised fees. The percentage 5 must also
        // be forwarded to the save.
        repository.SaveFeeIncreaseAsync(projects, Arg.Do<IReadOnlyCollection<HistoricalControlFeeDto>>(h => history = h), 5, Arg.Any<CancellationToken>())
            .Returns(new List<ProjectDto>());

        Assert.IsType<Result<List<ProjectDto>>.Succeeded>(await Service.IncreaseControlFeeAsync(5, default));

        // Five percent of 1000 is 50, giving 1050. The null fee becomes 0, and raising 0 still
        // gives 0.
        Assert.Equal([1050, 0], projects.Select(p => p.ControlFee));
        // History keeps each project's fee from before the raise, with a null fee recorded as 0.
        Assert.Equal([(1, 1000), (2, 0)], history!.Select(h => (h.ProjectId, h.ControlFee)));
        // ValidToDate is expected to equal the fake clock's current time as a DateTime.
        Assert.All(history!, h => Assert.Equal(new DateTime(2026, 3, 1, 8, 0, 0), h.ValidToDate));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(101)]
    public async Task Increase_takes_a_percentage_from_1_to_100(int percentage)
    {
        Assert.IsType<Result<List<ProjectDto>>.Failed>(await Service.IncreaseControlFeeAsync(percentage, default));
        // An out-of-range percentage must be rejected before the eligible projects are loaded.
        await repository.DidNotReceiveWithAnyArgs().GetProjectsEligibleForFeeIncreaseAsync(default);
    }
}
