// WinForms under Mono: one test at a time, so that no two tests drive windows at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
