// Stand-in for the event API that the app reads its data from: GET /selronex answers with the
// payload in selronex.json, read again on each request from the content root (by default the
// folder it is started in; --contentRoot points it elsewhere). Other paths answer 404.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
var dataFile = Path.Combine(app.Environment.ContentRootPath, "selronex.json");

app.MapGet("/selronex", () => Results.Text(File.ReadAllText(dataFile), "application/json"));

app.Run();
