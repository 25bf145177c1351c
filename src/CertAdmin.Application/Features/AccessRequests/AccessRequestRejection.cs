/*
 * Pairs a rejected access request with a flag named Transitioned.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.AccessRequests;

public sealed record AccessRequestRejection(
    AccessRequestDto Request,
    bool Transitioned);
