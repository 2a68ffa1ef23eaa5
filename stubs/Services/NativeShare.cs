// Stand-in for the NativeShare plugin (the device's share sheet): Share prints the file, subject and text.
using System;

public class NativeShare
{
    string file;
    string subject;
    string text;

    public NativeShare AddFile(string filePath, string mime = null)
    {
        file = filePath;
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        Console.WriteLine("Share: file " + file + ", subject " + subject + ", text " + text);
    }
}
