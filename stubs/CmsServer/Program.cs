// Stand-in for the CMS server, which is not in the tree: `dotnet run --project stubs/CmsServer`
// serves the whole program on http://localhost:5000 (--urls overrides).
CmsServer.CmsServerApp.Create(args).Run();
