/*
 * Runs a push round trip and then a plain queue round trip from the command line. The first
 * argument picks MSMQ or Redis, and the rest are words. A PrintDeal registered with the server
 * prints and records each word it is handed, and the client sends every word. Main polls until the
 * server is done and then stops it. The same words then go through a queue from Factory.Create and
 * are drained in order.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Raldatro.Framework.Queuing.Example
{
    public class Word
    {
        public string Text { get; set; }
    }

    public class PrintDeal : IPushDeal<Word>
    {
        public ConcurrentQueue<string> Printed { get; } = new ConcurrentQueue<string>();
        public void Execute(Word data)
        {
            Console.WriteLine("received: " + data.Text);
            this.Printed.Enqueue(data.Text);
        }
    }

    public class Program
    {
        public static int Main(string[] args)
        {
            // Needs a driver name and at least one word; any other first argument returns exit
            // code 1 before a server or client is created.
            if (args.Length < 2 || (args[0] != "msmq" && args[0] != "redis"))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <msmq|redis> word...");
                return 1;
            }
            var words = args[1..];
            var driver = args[0] == "msmq" ? Factory.PushDriver.Msmq : Factory.PushDriver.Redis;
            var server = Factory.CreateServer(args[0], driver);
            var client = Factory.CreateClient(args[0], driver);
            var deal = new PrintDeal();
            server.Register(deal);
            server.Timeover = 500;
            server.Start();
            foreach (var word in words)
            {
                client.Send(new Word { Text = word });
            }
            // Ends only when the server reports nothing waiting and Printed holds as many entries
            // as words were sent; with the words "a b" that is two entries.
            while (server.HasData() || deal.Printed.Count < words.Length)
            {
                Thread.Sleep(100);
            }
            server.Stop();

            // Takes nothing from the command line, so the msmq or redis choice above does not
            // reach this queue.
            var queue = Factory.Create<Word>();
            foreach (var word in words)
            {
                queue.Enqueue(new Word { Text = word });
            }
            Console.WriteLine("queued: " + queue.Length());
            while (queue.TryDequeue(out var item))
            {
                Console.WriteLine("dequeued: " + item.Text);
            }
            return 0;
        }
    }
}
