// The tests share one PostgreSQL database and the application connection that each start creates: they run one at
// a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
