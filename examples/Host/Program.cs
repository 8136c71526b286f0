using ZenvoNo.Host;

// Starts the app in the host and reads one command a line from standard input (see Session.Help).
await using var session = await Session.StartAsync();
Console.WriteLine(Session.Help);
Console.WriteLine(session.Show());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine($"> {line}");
    try { Console.WriteLine(session.Execute(line)); }
    catch (Exception ex) { Console.WriteLine($"error: {ex.GetBaseException().Message}"); }
}
