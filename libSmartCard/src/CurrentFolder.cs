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
        // The chain holds at most 128 folders, and the first null slot marks its end.
        FolderPath = new string[128];
        CurrentFile = "";
    }

    public int Depth
    {
        get
        {
            int num = 0;
            // Depth counts the filled slots up to the first null.
            while (num < 128 && FolderPath[num] != null)
            {
                num++;
            }
            return num;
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
            string text = "";
            int num = 0;
            while (num < 128 && FolderPath[num] != null)
            {
                // Every name gets a trailing backslash, so folders "MF" and "DF01" give
                // "MF\DF01\".
                text = text + FolderPath[num++] + "\\";
            }
            return text;
        }
    }

    public void FolderDown(string sFolder)
    {
        FolderPath[Depth] = sFolder;
    }

    public void FolderUp()
    {
        if (Depth != 0)
        {
            // Clearing the last filled slot leaves one level; at the root nothing changes.
            FolderPath[Depth - 1] = null;
        }
    }
}
