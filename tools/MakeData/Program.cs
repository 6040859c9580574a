// MakeData: turns the game data kept readable in data/gamedata.json (a Protocol.MsgGameData written as JSON,
// field names as in src/Protocol/Messages.cs, enums by name) into gamedata_v5.pb with the game's own Protocol
// classes and Serializer. Usage: dotnet run --project tools/MakeData -- data/gamedata.json build/patch/gamedata_v5.pb
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Protocol;

public static class MakeData
{
	public static int Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("usage: MakeData <gamedata.json> <gamedata_v5.pb>");
			return 2;
		}
		Convert(args[0], args[1]);
		return 0;
	}

	public static void Convert(string jsonPath, string pbPath)
	{
		// A misspelt field is an error rather than a silently missing value.
		var settings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error };
		settings.Converters.Add(new StringEnumConverter());
		MsgGameData data = JsonConvert.DeserializeObject<MsgGameData>(File.ReadAllText(jsonPath), settings);

		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pbPath)));
		using (FileStream stream = File.Create(pbPath))
			new Serializer().Serialize(stream, data);
	}
}
