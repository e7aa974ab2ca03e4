// Not a stand-in: the one folder all stand-ins keep their state in, $SELNONIX_DATA (read at each use, so a test can
// switch it), default `selnonix-data` in the current directory. Linked into each stand-in that keeps state.
using System;
using System.IO;
using System.Linq;

static class DatiDispositivo
{
    // The absolute path of parti under the data folder.
    internal static string Percorso(params string[] parti)
    {
        string dati = Environment.GetEnvironmentVariable("SELNONIX_DATA");
        return Path.Combine(new[] { Path.GetFullPath(string.IsNullOrEmpty(dati) ? "selnonix-data" : dati) }.Concat(parti).ToArray());
    }
}
