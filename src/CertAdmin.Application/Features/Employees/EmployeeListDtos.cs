namespace CertAdmin.Application.Features.Employees;

public class EmployeeListDto
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;

    public bool FormerEmployee { get; set; }
}

// The lists and relations below are filled by the caller's queries; this layer reads no member.

public class EmployeeListWithCountDto;

public class HeadOfResearchListDto;

public class ProductApprovalForOfficerDto;

public class FollowUpForOfficerDto;
