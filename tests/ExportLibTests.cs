/*
 * Tests the spreadsheet import helpers: text cells become typed values on a sample definition
 * class through a chain of converters, strings are checked by validators, numbers are clamped by
 * range attributes, and a loader downloads a sheet over HTTP. The chain puts array and dictionary
 * converters before the element converters, and each container converts its items with its own
 * element list. A local HttpListener serves the sheet for the loader test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using ExportLib;
using ExportLib.ConversionHandlers;
using ExportLib.Validators;
using Xunit;

public class ExportLibTests
{
    public enum Kind { Wood, Stone }

    /// <summary>
    /// One member per kind of cell the converters handle; Weight is a property, used to show
    /// DigitsConverter also sets properties.
    /// </summary>
    public class Def
    {
        public int[] Ints;
        public string[] Names;
        public Dictionary<string, int> Counts;
        public float Speed;
        public bool Enabled;
        public Kind Kind;
        public string Title;
        /// <summary>
        /// This 0 to 1 range is what RangeIfNumeric clamps Ratio to.
        /// </summary>
        [ExportLib.Range(0f, 1f)] public float Ratio;
        public int Plain;
        public Kind[] Kinds;
        public bool[] Flags;
        public Dictionary<Kind, bool> Has;
        public int? Max, Min;
        public float Weight { get; set; }
    }

    static FieldInfo Field(string name)
    {
        return typeof(Def).GetField(name);
    }

    // The chain an exporter builds: containers first, then the element converters.
    static IValueConverter Chain()
    {
        // The composite takes the first converter that accepts, so containers must come before
        // DefaultTypeConverter, which also accepts cells it cannot convert.
        var elements = new IValueConverter[] { new BoolConverter(), new EnumConverter(), new DigitsConverter(), new DefaultTypeConverter() };
        return new CompositeConverter(new ArrayConverter(elements), new DictionaryConverter(elements),
            new BoolConverter(), new EnumConverter(), new DigitsConverter(), new DefaultTypeConverter());
    }

    [Fact]
    public void ChainFillsEveryKindOfCell()
    {
        var def = new Def();
        var chain = Chain();
        // Arrays are bracketed with ";" between items, dictionaries braced with key:value pairs;
        // "2,5" parses as 2.5, "1" as true, and nullable ints take a sign.
        var cells = new Dictionary<string, string>
        {
            { "Ints", "[1;20]" }, { "Names", "[a;b]" }, { "Counts", "{a:1; b:2}" }, { "Speed", "2,5" },
            { "Enabled", "1" }, { "Kind", "Stone" }, { "Title", "Raft" }, { "Kinds", "[Wood;Stone]" },
            { "Flags", "[1;0]" }, { "Has", "{Stone:1}" }, { "Max", "7" }, { "Min", "-7" },
        };
        foreach (var cell in cells)
        {
            Assert.True(chain.CanConvert(cell.Value, Field(cell.Key)));
            chain.Convert(cell.Value, Field(cell.Key), def);
        }

        Assert.Equal(new[] { 1, 20 }, def.Ints);
        Assert.Equal(new[] { "a", "b" }, def.Names);
        Assert.Equal(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, def.Counts);
        Assert.Equal(2.5f, def.Speed);
        Assert.True(def.Enabled);
        Assert.Equal(Kind.Stone, def.Kind);
        Assert.Equal("Raft", def.Title);
        Assert.Equal(new[] { Kind.Wood, Kind.Stone }, def.Kinds);
        Assert.Equal(new[] { true, false }, def.Flags);
        Assert.True(def.Has[Kind.Stone]);
        Assert.Equal(7, def.Max);
        Assert.Equal(-7, def.Min);

        // Weight has no FieldInfo, so its PropertyInfo is passed straight to the digits converter;
        // a dot decimal is accepted too.
        new DigitsConverter().Convert("1.5", typeof(Def).GetProperty("Weight"), def);
        Assert.Equal(1.5f, def.Weight);
    }

    [Fact]
    public void EmptyArrayAndZeroBool()
    {
        var def = new Def { Ints = new[] { 5 }, Enabled = true };
        // "[]" replaces the existing array with an empty one, and "0" sets false.
        Chain().Convert("[]", Field("Ints"), def);
        Chain().Convert("0", Field("Enabled"), def);
        Assert.Empty(def.Ints);
        Assert.False(def.Enabled);
    }

    [Fact]
    public void CompositeUsesFirstConverterThatAccepts()
    {
        var def = new Def();
        new CompositeConverter(new EnumConverter(), new DefaultTypeConverter()).Convert("Stone", Field("Kind"), def);
        Assert.Equal(Kind.Stone, def.Kind);

        // The default converter accepts too, but cannot make an enum out of text.
        Assert.Throws<InvalidCastException>(() =>
            new CompositeConverter(new DefaultTypeConverter(), new EnumConverter()).Convert("Stone", Field("Kind"), def));

        // No converter accepts: the field stays as it was.
        var onlyBool = new CompositeConverter(new BoolConverter());
        Assert.False(onlyBool.CanConvert("7", Field("Plain")));
        def.Plain = 3;
        onlyBool.Convert("7", Field("Plain"), def);
        Assert.Equal(3, def.Plain);
    }

    [Fact]
    public void BadCellsThrow()
    {
        var def = new Def();
        // A repeated dictionary key throws, naming the key.
        var error = Assert.Throws<Exception>(() => Chain().Convert("{a:1; a:2}", Field("Counts"), def));
        Assert.Contains("already contains key:a", error.Message);

        // A null cell throws with the field's name in the message.
        var nullBool = Assert.Throws<NullReferenceException>(() => new BoolConverter().Convert(null, Field("Enabled"), def));
        Assert.Contains("Enabled", nullBool.Message);

        // A name that is not a member of the enum throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Chain().Convert("Gold", Field("Kind"), def));
    }

    [Fact]
    public void ValidatorsRejectForbiddenSymbols()
    {
        var validator = new CompositeValidator(new LocalizationValidator());
        Assert.True(validator.IsValid("Plank"));
        Assert.False(validator.IsValid("Plankª"));
        // A composite with no validators accepts any string.
        Assert.True(new CompositeValidator().IsValid("ª"));
    }

    [Fact]
    public void RangeClampsToTheAttribute()
    {
        // 5 clamps down to 3, -1 up to 0, 2 stays as it is.
        Assert.Equal(3, 5.Clamp(0, 3));
        Assert.Equal(0, (-1).Clamp(0, 3));
        Assert.Equal(2, 2.Clamp(0, 3));

        Assert.True(Field("Ratio").CanRangeFieldByAttribute());
        Assert.False(Field("Speed").CanRangeFieldByAttribute());
        // 1.5 is clamped to Ratio's maximum of 1, 0.25 is inside the range, and a field without a
        // range attribute throws.
        Assert.Equal(1f, "1.5".RangeIfNumeric(Field("Ratio")));
        Assert.Equal(0.25f, "0.25".RangeIfNumeric(Field("Ratio")));
        Assert.Throws<NotImplementedException>(() => "1".RangeIfNumeric(Field("Plain")));
    }

    [Fact]
    public async Task SpreadsheetLoaderDownloadsToFileAndBytes()
    {
        // A listener bound to port 0 finds a free port and is stopped at once, so HttpListener can
        // take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var sheet = "Id,Name\n1,Plank\n";
        using (var listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = Task.Run(() =>
            {
                // Exactly three requests are served: the file load, the byte load and the bad URL.
                for (int i = 0; i < 3; i++)
                {
                    var context = listener.GetContext();
                    // Only /sheet is found; any other path gets a 404 with a short body.
                    var found = context.Request.Url.AbsolutePath == "/sheet";
                    var body = System.Text.Encoding.UTF8.GetBytes(found ? sheet : "missing");
                    context.Response.StatusCode = found ? 200 : 404;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            var url = "http://127.0.0.1:" + port + "/sheet";
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            var loader = new SpreadsheetLoader();
            loader.Load(url, file);
            Assert.Equal(sheet, File.ReadAllText(file));
            File.Delete(file);

            byte[] bytes;
            loader.Load(url, out bytes);
            Assert.Equal(sheet, System.Text.Encoding.UTF8.GetString(bytes));

            // The "/sheets" path gets a 404, which the loader surfaces as WebException.
            Assert.Throws<WebException>(() => loader.Load(url + "s", out bytes));
            // Waits up to five seconds for the server loop to finish its third request.
            await server.WaitAsync(TimeSpan.FromSeconds(5));
        }
    }
}
