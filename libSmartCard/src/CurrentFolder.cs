/*
 * Keeps a folder path as a stack in a fixed 128-slot array, where the filled slots run from index
 * 0 up to the first null; the current file name is held separately.
 */
namespace libSmartCard;

public class CurrentFolder
{
    private string[] FolderPath;

    private string currentFile;

    public string CurrentFile
    {
        get
        {
            return currentFile;
        }
        set
        {
            currentFile = value;
        }
    }

    public CurrentFolder()
    {
        FolderPath = new string[128];
        CurrentFile = "";
    }

    public int Depth
    {
        get
        {
            int depth = 0;
            // Counts the leading non-null slots; the bound ends the scan when all 128 are filled.
            while (depth < 128 && FolderPath[depth] != null)
            {
                depth++;
            }
            return depth;
        }
    }

    public bool EmptyPath => Depth == 0;

    public string Current
    {
        get
        {
            if (EmptyPath)
            {
                return "";
            }
            return FolderPath[Depth - 1];
        }
    }

    public string Path
    {
        get
        {
            string path = "";
            int i = 0;
            while (i < 128 && FolderPath[i] != null)
            {
                // Each name is followed by a backslash, so folders A then B give "A\B\".
                path = path + FolderPath[i++] + "\\";
            }
            return path;
        }
    }

    public void FolderDown(string sFolder)
    {
        // Writes into the first empty slot, pushing the folder as the new deepest level.
        FolderPath[Depth] = sFolder;
    }

    public void FolderUp()
    {
        if (Depth != 0)
        {
            // Clearing the last filled slot lowers Depth by one; at the root nothing changes.
            FolderPath[Depth - 1] = null;
        }
    }
}
