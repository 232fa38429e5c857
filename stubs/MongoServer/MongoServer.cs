// Stand-in for a MongoDB server (not MongoDB itself): on loopback, in memory, seeded with one
// document per collection from data/<Collection>.json. It answers what MongoDB.Driver sends for the
// game: the handshake, hello, ping, find by equal fields, insert and findAndModify with $set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

public class MongoServer
{
    public readonly Dictionary<string, List<BsonDocument>> Collections = new Dictionary<string, List<BsonDocument>>();
    readonly TcpListener listener;
    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public MongoServer(int port, string dataDir)
    {
        foreach (var file in Directory.GetFiles(dataDir, "*.json"))
            Collections[Path.GetFileNameWithoutExtension(file)] = new List<BsonDocument> { BsonDocument.Parse(File.ReadAllText(file)) };
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() => { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
    }

    static void Main(string[] args)
    {
        var server = new MongoServer(args.Length > 0 ? int.Parse(args[0]) : 27017, args.Length > 1 ? args[1] : "data");
        Console.WriteLine("MongoDB stand-in listening on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    void Serve(TcpClient client)
    {
        using var stream = client.GetStream();
        var reader = new BinaryReader(stream);
        try
        {
            while (true)
            {
                int length = reader.ReadInt32();
                var msg = new BinaryReader(new MemoryStream(reader.ReadBytes(length - 4)));
                int requestId = msg.ReadInt32(), responseTo = msg.ReadInt32(), opCode = msg.ReadInt32();
                var reply = new MemoryStream();
                var w = new BinaryWriter(reply);
                if (opCode == 2004)
                {
                    // OP_QUERY, the first handshake: flags, collection name, skip, return count, the command.
                    msg.ReadInt32();
                    while (msg.ReadByte() != 0) { }
                    msg.ReadInt64();
                    var body = Handle(ReadDocument(msg));
                    w.Write(0); w.Write(0L); w.Write(0); w.Write(1); w.Write(body.ToBson());
                    Send(stream, reply, requestId, 1);
                }
                else if (opCode == 2013)
                {
                    // OP_MSG: flags, then a kind-0 body and kind-1 document sequences.
                    uint flags = msg.ReadUInt32();
                    long end = msg.BaseStream.Length - ((flags & 1) != 0 ? 4 : 0);
                    BsonDocument body = null;
                    var sequences = new List<(string, BsonArray)>();
                    while (msg.BaseStream.Position < end)
                        if (msg.ReadByte() == 0) body = ReadDocument(msg);
                        else
                        {
                            long stop = msg.BaseStream.Position + msg.ReadInt32();
                            var id = new StringBuilder();
                            for (int b; (b = msg.ReadByte()) != 0;) id.Append((char)b);
                            var docs = new BsonArray();
                            while (msg.BaseStream.Position < stop) docs.Add(ReadDocument(msg));
                            sequences.Add((id.ToString(), docs));
                        }
                    foreach (var (id, docs) in sequences) body[id] = docs;
                    w.Write(0); w.Write((byte)0); w.Write(Handle(body).ToBson());
                    Send(stream, reply, requestId, 2013);
                }
                else return;
            }
        }
        catch (IOException) { }
    }

    static BsonDocument ReadDocument(BinaryReader r)
    {
        int size = r.ReadInt32();
        r.BaseStream.Position -= 4;
        return BsonSerializer.Deserialize<BsonDocument>(r.ReadBytes(size));
    }

    static void Send(Stream stream, MemoryStream reply, int responseTo, int opCode)
    {
        var head = new BinaryWriter(new MemoryStream());
        head.Write((int)reply.Length + 16); head.Write(0); head.Write(responseTo); head.Write(opCode);
        head.Write(reply.ToArray());
        stream.Write(((MemoryStream)head.BaseStream).ToArray());
    }

    BsonDocument Handle(BsonDocument cmd)
    {
        var name = cmd.GetElement(0).Name;
        lock (Collections)
            switch (name)
            {
                case "hello": case "isMaster": case "ismaster":
                    return new BsonDocument { { "ismaster", true }, { "isWritablePrimary", true }, { "helloOk", true },
                        { "maxBsonObjectSize", 16777216 }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                        { "localTime", DateTime.UtcNow }, { "minWireVersion", 0 }, { "maxWireVersion", 17 }, { "ok", 1 } };
                case "ping":
                    return new BsonDocument("ok", 1);
                case "find":
                    var found = Match(cmd[0].AsString, cmd.GetValue("filter", new BsonDocument()).AsBsonDocument);
                    // Only limit is honoured here; sort, skip and projection in the command are
                    // ignored, unlike MongoDB.
                    if (cmd.GetValue("limit", 0).ToInt32() > 0) found = found.Take(cmd["limit"].ToInt32()).ToList();
                    return new BsonDocument { { "cursor", new BsonDocument { { "firstBatch", new BsonArray(found) }, { "id", 0L },
                        { "ns", cmd.GetValue("$db", "db") + "." + cmd[0] } } }, { "ok", 1 } };
                case "insert":
                    var docs = cmd["documents"].AsBsonArray.Select(d => d.AsBsonDocument).ToList();
                    // Documents are stored as sent: no _id is added and no duplicate key is
                    // refused, both of which MongoDB does.
                    Collection(cmd[0].AsString).AddRange(docs);
                    return new BsonDocument { { "n", docs.Count }, { "ok", 1 } };
                case "findAndModify":
                    // Only $set is applied, and options such as new and upsert are ignored, so the
                    // reply always holds the document as it was and a missing one is never
                    // created, unlike MongoDB.
                    var doc = Match(cmd[0].AsString, cmd.GetValue("query", new BsonDocument()).AsBsonDocument).FirstOrDefault();
                    var before = doc?.DeepClone();
                    if (doc != null)
                        foreach (var set in cmd["update"]["$set"].AsBsonDocument) doc[set.Name] = set.Value;
                    return new BsonDocument { { "lastErrorObject", new BsonDocument { { "n", doc == null ? 0 : 1 }, { "updatedExisting", doc != null } } },
                        { "value", (BsonValue)before ?? BsonNull.Value }, { "ok", 1 } };
                default:
                    return new BsonDocument { { "ok", 0 }, { "errmsg", "no such command: '" + name + "'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
            }
    }

    List<BsonDocument> Collection(string name) => Collections.TryGetValue(name, out var c) ? c : Collections[name] = new List<BsonDocument>();

    /// <summary>
    /// Filters match only equal values of top-level fields; an operator such as $gt is compared as
    /// a literal document, unlike MongoDB.
    /// </summary>
    List<BsonDocument> Match(string collection, BsonDocument filter) =>
        Collection(collection).Where(d => filter.All(f => d.Contains(f.Name) && d[f.Name].CompareTo(f.Value) == 0)).ToList();
}
