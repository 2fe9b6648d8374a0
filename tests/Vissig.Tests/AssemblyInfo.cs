using Xunit;

// WinForms and GDI+ under Mono are not safe across threads: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
