/*
 * Holds clone settings. A new instance has Checkout set to true and carries a fresh
 * GitFetchOptions, while the other flags start false and the branch name and progress handler
 * start null.
 */
#nullable enable
namespace Norlelia.Common.Git;

public sealed class GitCloneOptions : IGitCloneOptions
{
    public GitCloneOptions()
    {
        Checkout = true;
        FetchOptions = new GitFetchOptions();
    }

    public string? BranchName { get; set; }
    public bool Checkout { get; set; }
    public bool IsBare { get; set; }
    public IGitHandlers_CheckoutProgressHandler? OnCheckoutProgress { get; set; }
    public bool RecurseSubmodules { get; set; }
    public IGitFetchOptions FetchOptions { get; set; }
}
