// Stand-in for the BlazorStrap 1.x script (not served here): its components keep their state in .NET and need no script.
