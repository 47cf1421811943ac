// Stand-in for the server that hands work to the program. Started with a listen address on this
// machine and a queue folder: GET hands out the oldest queued .json file (a Libs.Result) once and
// moves it into sent/, or answers a Result whose state is "EMPTY"; POST appends the busy ID of
// each receipt that the program takes to busy.txt in the folder.
using System.Net;
using System.Text;
using System.Text.Json;

string queue = args[1];
Directory.CreateDirectory(Path.Combine(queue, "sent"));
HttpListener listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine("Listening on " + args[0] + ", queue " + Path.GetFullPath(queue));
while (true)
{
    HttpListenerContext context = listener.GetContext();
    string answer = "{\"result\":{\"state\":\"EMPTY\"}}";
    if (context.Request.HttpMethod == "POST")
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        int id = JsonDocument.Parse(body).RootElement.GetProperty("ID").GetInt32();
        File.AppendAllText(Path.Combine(queue, "busy.txt"), id + Environment.NewLine);
        answer = "{}";
    }
    else
    {
        string? next = Directory.GetFiles(queue, "*.json").OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f).FirstOrDefault();
        if (next != null)
        {
            answer = File.ReadAllText(next);
            File.Move(next, Path.Combine(queue, "sent", Path.GetFileName(next)), true);
        }
    }
    Console.WriteLine(context.Request.HttpMethod + " -> " + answer);
    byte[] bytes = Encoding.UTF8.GetBytes(answer);
    context.Response.ContentType = "application/json; charset=utf-8";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
