using System.Linq;
using System.Text;
using libPCSC;
using libSmartCard.Utility;
using Xunit;

namespace Security.Tests;

/// <summary>Base CSP plug-ins (005, 006): the map-file and container rules they rest on.</summary>
public class BaseCspTests
{
    static CMAPEntry Entry(string name, byte flags)
    {
        var e = new CMAPEntry();
        Encoding.Unicode.GetBytes(name).CopyTo(e.CMAPData, 0);
        e.CMAPData[CSP.CMAP_FLAGS] = flags;
        return e;
    }

    static CMAPEntry[] Entries(params byte[] flags) =>
        flags.Select((f, i) => f == 0xFF ? default : Entry("C" + i, f)).Concat(new CMAPEntry[46 - flags.Length]).ToArray();

    // Serialize writes whole 86-byte records up to the last valid one (flag bit 1); free or missing
    // slots before it are written as zeros; read back, with or without the 5-byte header, the
    // records keep their slot, name and flags.
    [Theory]
    [InlineData(new byte[] { 3, 0, 1 }, 3)]
    [InlineData(new byte[] { 1, 0xFF, 1, 2 }, 3)]
    [InlineData(new byte[] { 0, 0 }, 0)]
    public void SerializedCmapRecords(byte[] flags, int records)
    {
        byte[] data = new serializedCardCMAPData(Entries(flags)).Serialize();
        Assert.Equal(records * CSP.CMAP_SIZES, data.Length);

        foreach (byte[] stored in new[] { data, new byte[] { 0x04, 0x5E, 0x04, 0x3D, 0x00 }.Concat(data).ToArray() })
        {
            CMAPEntry[] read = new serializedCardCMAPData(stored).Entries;
            Assert.Equal(46, read.Length);
            for (int i = 0; i < records; i++)
            {
                byte expected = flags[i] == 0xFF ? (byte)0 : flags[i];
                Assert.Equal(expected, read[i].Flags);
                if (expected != 0)
                    Assert.Equal("C" + i, read[i].ContainerName.TrimEnd('\0'));
            }
        }
    }

    // The next free container is the first slot whose flags are 0, counted after the 5-byte header;
    // AddEntry takes the same slot; a map with no free slot gives -1 and AddEntry false.
    [Theory]
    [InlineData(new byte[] { 1, 1, 0, 1 }, 2)]
    [InlineData(new byte[] { 0 }, 0)]
    [InlineData(new byte[] { 3, 1 }, 2)]
    public void FreeContainerSearch(byte[] flags, int free)
    {
        var map = new serializedCardCMAPData(Entries(flags));
        byte[] file = new byte[] { 0x04, 0x5E, 0x04, 0x3D, 0x00 }.Concat(map.Serialize()).Concat(new byte[CSP.CMAP_SIZES]).ToArray();
        Assert.Equal(free, CSP.getNextFreeID(file));

        Assert.True(map.AddEntry(Entry("new", 1)));
        Assert.Equal("new", map.Entries[free].ContainerName.TrimEnd('\0'));

        var full = new serializedCardCMAPData(Enumerable.Range(0, 46).Select(i => Entry("F" + i, 1)).ToArray());
        Assert.Equal(-1, CSP.getNextFreeID(full.Entries));
        Assert.False(full.AddEntry(Entry("x", 1)));
    }
}
