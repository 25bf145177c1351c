/*
 * Tests the product-approval catalog services: details, number hints, GTIN, NOBB and NRF links,
 * duplicates, coverages, scopes, product standards, product groups, disciplines and search
 * indexing. Each test creates only the ports it needs through Port, which registers a fresh
 * NSubstitute substitute in a local collection, and Resolve copies those registrations into
 * Composition. Tests then set answers on the returned substitutes and check the Result, failure
 * type, failure extensions or recorded repository and index calls. Refusals such as self-links,
 * names already in use, entities still in use and product-group cycles are checked to stop before
 * the matching repository write.
 */
using System.ComponentModel.DataAnnotations;
using CertAdmin.Application.Common.Contracts;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Common.Transactions;
using CertAdmin.Application.Features.ApprovalDisciplines;
using CertAdmin.Application.Features.Lookup;
using CertAdmin.Application.Features.ProductApprovals;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Application.Features.ProductGroups;
using CertAdmin.Domain.Model;
using CertAdmin.Domain.Utility;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute.ReturnsExtensions;

namespace CertAdmin.Application.Tests.ProductApprovals;

public class ProductApprovalCatalogTests
{
    /// <summary>
    /// Holds the substitutes registered by Port for the current test, so each test's services see
    /// only the ports that test created.
    /// </summary>
    private readonly ServiceCollection ports = new();

    /// <summary>
    /// Creates a substitute, registers it as a singleton and returns it so the test can configure
    /// answers on it.
    /// </summary>
    private T Port<T>() where T : class
    {
        var port = Substitute.For<T>();
        ports.AddSingleton(port);
        return port;
    }

    /// <summary>
    /// Copies the registrations present when it runs, so a test must create its ports before
    /// resolving the service that uses them.
    /// </summary>
    private T Resolve<T>() where T : notnull => Composition.Resolve<T>(services =>
    {
        foreach (var port in ports)
        {
            services.Add(port);
        }
    });

    [Fact]
    public async Task An_approval_is_read_and_a_number_is_suggested_for_supported_types_only()
    {
        var details = Port<IProductApprovalDetailsQuery>();
        var hints = Port<IProductApprovalNumberHintQuery>();
        details.GetProductApprovalAsync(1, default).Returns(new ProductApprovalDto());
        hints.GetNextProductApprovalNumberHintAsync(ApprovalTypeId.VA, default).Returns("VA-12");

        Assert.IsType<Result<ProductApprovalDto>.Succeeded>(await Resolve<ProductApprovalDetailsService>().GetProductApprovalAsync(1));
        Assert.IsType<Result<ProductApprovalDto>.Failed>(await Resolve<ProductApprovalDetailsService>().GetProductApprovalAsync(2));
        Assert.Equal("VA-12", await Resolve<ProductApprovalNumberHintService>().GetNextApprovalNumberAsync(ApprovalTypeId.VA));
        // An unsupported approval type throws a ValidationException instead of returning a failed
        // Result.
        await Assert.ThrowsAsync<ValidationException>(() => Resolve<ProductApprovalNumberHintService>().GetNextApprovalNumberAsync(ApprovalTypeId.PS));
    }

    [Fact]
    public async Task Gtins_are_added_and_removed_one_or_many_on_a_known_approval()
    {
        var gtins = Port<IProductApprovalGtinRepository>();
        gtins.ProductApprovalExistsAsync(1, default).Returns(true);
        gtins.AddGtinsAsync(1, Arg.Any<string[]>(), default).Returns([new ProductApprovalGtinDto()]);
        gtins.RemoveGtinAsync(1, 5, default).Returns(true);
        // The bulk removal reports zero successes and two failures, which the service must turn
        // into a failure listing ids 5 and 6.
        gtins.RemoveGtinsAsync(1, Arg.Any<int[]>(), default).Returns(new BulkDeleteResult { SuccessCount = 0, FailureCount = 2, FailedIds = [5, 6] });
        var service = Resolve<ProductApprovalGtinMutationService>();

        Assert.Single(Assert.IsType<Result<IReadOnlyList<ProductApprovalGtinDto>>.Succeeded>(await service.AddGtinsToProductApprovalAsync(1, ["7040"], default)).Value);
        Assert.IsType<Result<IReadOnlyList<ProductApprovalGtinDto>>.Failed>(await service.AddGtinsToProductApprovalAsync(2, ["7040"], default));
        Assert.IsType<Result.Succeeded>(await service.RemoveGtinFromProductApprovalAsync(1, 5, default));
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.RemoveGtinFromProductApprovalAsync(1, 6, default)).Failure);
        var noneRemoved = (Result<BulkDeleteResult>.Failed)await service.RemoveMultipleGtinsFromProductApprovalAsync(1, [5, 6], default);
        // The ids that failed are exposed under the "failedIds" extension of the failure.
        Assert.Equal(new List<int> { 5, 6 }, noneRemoved.Failure.Extensions["failedIds"]);
        // An empty id array is refused as a validation failure.
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<BulkDeleteResult>.Failed)await service.RemoveMultipleGtinsFromProductApprovalAsync(1, [], default)).Failure);
    }

    [Fact]
    public async Task Nobbs_and_nrfs_go_through_their_own_repositories()
    {
        var nobbs = Port<IProductApprovalNobbRepository>();
        var nrfs = Port<IProductApprovalNrfRepository>();
        nobbs.ProductApprovalExistsAsync(1, default).Returns(true);
        nrfs.ProductApprovalExistsAsync(1, default).Returns(true);
        nobbs.RemoveNobbsAsync(1, Arg.Any<int[]>(), default).Returns(new BulkDeleteResult { SuccessCount = 1 });
        nrfs.RemoveNrfAsync(1, 3, default).Returns(true);

        Assert.IsType<Result<BulkDeleteResult>.Succeeded>(await Resolve<ProductApprovalNobbMutationService>().RemoveMultipleNobbsFromProductApprovalAsync(1, [4], default));
        Assert.IsType<Result.Succeeded>(await Resolve<ProductApprovalNrfMutationService>().RemoveNrfFromProductApprovalAsync(1, 3, default));
        Assert.IsType<Result<IReadOnlyList<ProductApprovalNrfDto>>.Succeeded>(await Resolve<ProductApprovalNrfMutationService>().AddNrfsToProductApprovalAsync(1, ["9"], default));
    }

    [Fact]
    public async Task Duplicates_and_coverages_refuse_self_links_and_unknown_ids()
    {
        var duplicates = Port<IApprovalDuplicateRepository>();
        var coverages = Port<IApprovalCoverageRepository>();
        // The coverage or duplicate services need a unit of work, so it is registered directly
        // because Port has no way to apply RunsOperations.
        ports.AddSingleton(Substitute.For<IUnitOfWork>().RunsOperations<Result>());
        duplicates.DeleteAsync(1, default).Returns(true);
        coverages.CreateAsync(Arg.Any<ApprovalCoverageCreateDto>(), "ola", default).Returns(new ApprovalCoverageDto());
        // An update that finds no coverage returns null, which must become a failed Result.
        coverages.UpdateAsync(Arg.Any<ApprovalCoverageUpdateDto>(), default).ReturnsNull();
        var duplicateService = Resolve<ProductApprovalDuplicateMutationService>();
        var coverageService = Resolve<ProductApprovalCoverageMutationService>();

        // A certificate cannot be a duplicate of itself, and duplicates cannot be reassigned to
        // the main certificate they already have.
        Assert.IsType<Result<ApprovalDuplicateDto>.Failed>(await duplicateService.CreateDuplicateAsync(new() { MainCertificateId = 1, DuplicateCertificateId = 1 }, "ola", default));
        Assert.IsType<Result.Failed>(await duplicateService.ReassignDuplicatesAsync(new() { CurrentMainCertificateId = 2, NewMainCertificateId = 2 }, "ola", default));
        Assert.IsType<Result.Succeeded>(await duplicateService.ReassignDuplicatesAsync(new() { CurrentMainCertificateId = 2, NewMainCertificateId = 3 }, "ola", default));
        Assert.IsType<Result.Succeeded>(await duplicateService.DeleteDuplicateAsync(1, default));
        Assert.IsType<Result<ApprovalCoverageDto>.Failed>(await coverageService.CreateCoverageAsync(new() { MainCertificateId = 1, CoveredCertificateId = 1 }, "ola", default));
        Assert.IsType<Result<ApprovalCoverageDto>.Succeeded>(await coverageService.CreateCoverageAsync(new() { MainCertificateId = 1, CoveredCertificateId = 2 }, "ola", default));
        // Updating the coverage fails because of the null answer configured above. Deleting it
        // fails because the repository's default answer is false.
        Assert.IsType<Result<ApprovalCoverageDto>.Failed>(await coverageService.UpdateCoverageAsync(4, new() { Id = 4 }, default));
        Assert.IsType<Result.Failed>(await coverageService.DeleteCoverageAsync(4, default));
        // Only the reassignment to a different main certificate reaches the repository.
        await duplicates.Received(1).ReassignAsync(Arg.Any<ApprovalDuplicateReassignDto>(), "ola", default);
    }

    [Fact]
    public async Task Scopes_are_created_and_deleted_unless_in_use()
    {
        var scopes = Port<IScopeRepository>();
        scopes.DeleteAsync(1, default).Returns(ScopeDeleteOutcome.Deleted);
        scopes.DeleteAsync(2, default).Returns(ScopeDeleteOutcome.InUse);
        scopes.DeleteAsync(3, default).Returns(ScopeDeleteOutcome.NotFound);
        var service = Resolve<ScopeMutationService>();

        Assert.IsType<Result<ScopeDto>.Succeeded>(await service.CreateAsync(new ScopeCreateDto(), default));
        Assert.IsType<Result.Succeeded>(await service.DeleteAsync(1, default));
        // A scope still in use fails with the "scope_in_use" code in its extensions.
        Assert.Equal("scope_in_use", ((Result.Failed)await service.DeleteAsync(2, default)).Failure.Extensions["code"]);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.DeleteAsync(3, default)).Failure);
    }

    [Fact]
    public async Task Product_standards_need_a_free_name_and_are_kept_while_in_use()
    {
        var standards = Port<IProductStandardRepository>();
        var standard = new ProductStandard();
        standards.GetAsync(1, default).Returns(standard);
        standards.GetAsync(2, default).ReturnsNull();
        standards.NameExistsAsync("NS 3420", default).Returns(true);
        standards.NameExistsForOtherIdAsync("NS 3420", 1, default).Returns(true);
        standards.IsInUseAsync(1, default).Returns(true);
        standards.CreateAsync("EN 14351", default).Returns(new ProductStandardDto());
        var service = Resolve<ProductStandardMutationService>();

        // The padded name succeeds against the answer configured for the trimmed "EN 14351", so
        // the name is trimmed before the repository is called.
        Assert.IsType<Result<ProductStandardDto>.Succeeded>(await service.CreateAsync(" EN 14351 ", default));
        Assert.IsType<ResultFailure.ValidationFailure>(((Result<ProductStandardDto>.Failed)await service.CreateAsync(" ", default)).Failure);
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<ProductStandardDto>.Failed)await service.CreateAsync("NS 3420", default)).Failure);
        // Renaming standard 1 to a name held by another id is a conflict.
        Assert.IsType<ResultFailure.ConflictFailure>(((Result<ProductStandardDto>.Failed)await service.UpdateAsync(1, "NS 3420", default)).Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result<ProductStandardDto>.Failed)await service.UpdateAsync(2, "X", default)).Failure);
        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.DeleteAsync(1, default)).Failure);
        // Standard 1 is still in use, so DeleteAsync is never reached.
        await standards.DidNotReceiveWithAnyArgs().DeleteAsync(default!, default);
    }

    [Fact]
    public async Task Product_groups_keep_a_tree_without_cycles_and_are_kept_while_used()
    {
        var groups = Port<IProductGroupRepository>();
        var group = new ProductGroup();
        groups.GetAsync(1, default).Returns(group);
        groups.GetAsync(5, default).ReturnsNull();
        // The parent map is a chain: 1 is the root, 2 sits under 1 and 3 sits under 2.
        groups.GetParentIdsByIdAsync(default).Returns(new Dictionary<int, int?> { [1] = null, [2] = 1, [3] = 2 });
        groups.HasChildrenAsync(1, default).Returns(true);
        var service = Resolve<ProductGroupMutationService>();

        Assert.IsType<Result<ProductGroupDto>.Succeeded>(await service.CreateAsync(new() { Name = "Dører", ParentId = 3 }, default));
        // Making 3 the parent of 1 would close the loop 1 to 3 to 2 to 1, so it is refused as a
        // validation failure.
        var cycle = (Result<ProductGroupDto>.Failed)await service.UpdateAsync(1, new() { Name = "Dører", ParentId = 3 }, default);
        // Parent 9 is absent from the parent map and is refused the same way.
        var unknownParent = (Result<ProductGroupDto>.Failed)await service.CreateAsync(new() { Name = "Dører", ParentId = 9 }, default);
        var withChildren = (Result.Failed)await service.DeleteAsync(1, default);

        Assert.IsType<ResultFailure.ValidationFailure>(cycle.Failure);
        Assert.IsType<ResultFailure.ValidationFailure>(unknownParent.Failure);
        Assert.IsType<ResultFailure.ConflictFailure>(withChildren.Failure);
        Assert.IsType<ResultFailure.NotFoundFailure>(((Result.Failed)await service.DeleteAsync(5, default)).Failure);
        // Neither refused change reaches UpdateAsync.
        await groups.DidNotReceiveWithAnyArgs().UpdateAsync(default!, default!, default);
    }

    [Fact]
    public async Task Product_group_usage_and_category_summaries_are_read()
    {
        var usage = Port<IProductGroupApprovalUsageQuery>();
        var summary = Port<IProductGroupCategorySummaryQuery>();
        usage.GetProductGroupApprovalUsagesAsync(1, default).Returns([new ProductGroupApprovalUsageDto()]);
        // The summary answers only when exactly two ids are passed, so the single row shows the
        // ids reach the query unchanged.
        summary.GetProductGroupsCategorySummaryAsync(Arg.Is<List<int>>(ids => ids.Count == 2), default).Returns([new ProductGroupCategorySummaryDto()]);

        Assert.Single(await Resolve<ProductGroupApprovalUsageService>().GetProductGroupApprovalUsagesAsync(1, default));
        Assert.Single(await Resolve<ProductGroupCategorySummaryService>().GetProductGroupsCategorySummaryAsync([1, 2], default));
    }

    [Fact]
    public async Task Disciplines_and_standards_are_kept_while_in_use()
    {
        var disciplines = Port<IApprovalDisciplineRepository>();
        var discipline = new ApprovalDiscipline();
        disciplines.GetApprovalDisciplineAsync(1, default).Returns(discipline);
        disciplines.GetApprovalStandardAsync(2, default).Returns(new ApprovalStandard());
        disciplines.GetApprovalDisciplineAsync(9, default).ReturnsNull();
        disciplines.GetApprovalDisciplineAssociationsAsync(1, default).Returns(new ApprovalDisciplineAssociations(0, 0, 0));
        // Discipline 1 has no associations and can be deleted. Standard 2 has three associations
        // in its first count and is kept as a conflict.
        disciplines.GetApprovalStandardAssociationsAsync(2, default).Returns(new ApprovalDisciplineAssociations(3, 0, 0));
        var service = Resolve<ApprovalDisciplineMutationService>();

        Assert.IsType<Result<ApprovalDisciplineDto>.Succeeded>(await service.CreateApprovalDisciplineAsync(new() { Name = "Radon" }, default));
        Assert.IsType<Result<ApprovalDisciplineDto>.Failed>(await service.UpdateApprovalDisciplineAsync(9, new() { Name = "Radon" }, default));
        Assert.IsType<Result.Succeeded>(await service.DeleteApprovalDisciplineAsync(1, default));
        Assert.IsType<ResultFailure.ConflictFailure>(((Result.Failed)await service.DeleteApprovalStandardAsync(2, default)).Failure);
        // Deletion passes the entity loaded from the repository, not a new instance.
        await disciplines.Received(1).DeleteApprovalDisciplineAsync(discipline, default);
    }

    [Fact]
    public async Task Indexing_indexes_a_found_approval_removes_a_deleted_one_and_rebuilds_the_index()
    {
        var indexingQuery = Port<IProductApprovalIndexingQuery>();
        var maintenanceQuery = Port<IProductApprovalIndexMaintenanceQuery>();
        var index = Port<IApprovalSearchIndex>();
        var document = new ProductApprovalSearchIndexDocument(1, "TE-1", "Dør", 1, "TE", "Gyldig", "Acme", "1", 1, "", 0, null, null, [], []);
        indexingQuery.GetSearchIndexDocumentAsync(1, default).Returns(document);
        maintenanceQuery.GetSearchWordsAsync(default).Returns(["brann"]);
        maintenanceQuery.GetValidSearchIndexDocumentsAsync(default).Returns([document]);
        // The rebuild must configure the index with the search words, index the valid documents
        // and delete each invalid id.
        maintenanceQuery.GetInvalidSearchIndexApprovalIdsAsync(default).Returns([7, 8]);
        var processor = Resolve<ProductApprovalIndexingProcessor>();

        await processor.ProcessAsync(new ProductApprovalIndexingWorkItem(1, "ProductApprovalUpdate"), default);
        // Approval 2 has no document, so processing it deletes it from the index instead of
        // indexing it.
        await processor.ProcessAsync(new ProductApprovalIndexingWorkItem(2, "ProductApprovalUpdate"), default);
        await Resolve<ProductApprovalSearchIndexMaintenanceService>().RebuildAsync(default);

        // IndexApprovalAsync runs once, for approval 1 only. The rebuild indexes through the batch
        // IndexApprovalsAsync call.
        await index.Received(1).IndexApprovalAsync(document, default);
        await index.Received(1).DeleteApproval(2, default);
        await index.Received(1).ConfigureIndexAsync(Arg.Is<IReadOnlyCollection<string>>(w => w.Single() == "brann"), default);
        await index.Received(1).IndexApprovalsAsync(Arg.Is<IReadOnlyCollection<ProductApprovalSearchIndexDocument>>(d => d.Single() == document), default);
        await index.Received(1).DeleteApproval(8, default);
    }
}
