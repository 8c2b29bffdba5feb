// Stand-in for the game's upload server: takes POST /upload.php with the multipart fields
// playerId, buildVersion, gamestate and dataFile, stores dataFile under DIR/PLAYERID/ and answers
// JSON {"success": ..., "msg": ...}. Started as: UploadServer URL DIR (URL a loopback address).
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: UploadServer URL DIR");
    return 2;
}
var dir = Path.GetFullPath(args[1]);
var app = WebApplication.Create();
app.Urls.Add(args[0]);

app.MapPost("/upload.php", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var playerId = form["playerId"].ToString();
    var folder = Path.Combine(dir, playerId);
    Directory.CreateDirectory(folder);
    var name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + ".zip";
    using (var file = File.Create(Path.Combine(folder, name)))
        await form.Files["dataFile"].CopyToAsync(file);
    File.WriteAllText(Path.Combine(folder, Path.ChangeExtension(name, ".gamestate.json")), form["gamestate"]);
    return Results.Json(new { success = true, msg = "Stored " + playerId + "/" + name + " (build " + form["buildVersion"] + ")" });
});

app.Run();
return 0;
