namespace CertAdmin.Application.Common.ListPages;

/// <summary>
/// Rules shared by the list-page filters.
/// </summary>
public static class ListPageValidation
{
    /// <summary>
    /// Whether a filter with this operator needs a value: all operators do but the ones that test emptiness
    /// or a state of their own.
    /// </summary>
    public static bool RequiresValue(ListPageFilterOperator filterOperator)
    {
        return filterOperator is not (ListPageFilterOperator.IsEmpty
            or ListPageFilterOperator.IsNotEmpty
            or ListPageFilterOperator.HasMultipleWorkEmails);
    }

    /// <summary>
    /// Whether an approval-list filter with this operator needs a value. The status operators (Valid, UnderWork,
    /// UnderRevision, Invalid) and the emptiness tests take none. <paramref name="requiresNonWhitespace"/> states
    /// that the caller rejects a value of white space only; the answer is the same.
    /// </summary>
    public static bool RequiresValue(ApprovalListFilterOperator filterOperator, bool requiresNonWhitespace = false)
    {
        return filterOperator is not (ApprovalListFilterOperator.IsEmpty
            or ApprovalListFilterOperator.IsNotEmpty
            or ApprovalListFilterOperator.Valid
            or ApprovalListFilterOperator.UnderWork
            or ApprovalListFilterOperator.UnderRevision
            or ApprovalListFilterOperator.Invalid);
    }
}
