/*
 * Wraps the Windows kernel32 profile functions to write and read string values in an INI file at a
 * fixed path.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Ini
{
  public class IniFile
  {
    public string path;

    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

    //생성자로 경로를 잡아줌
    public IniFile(string INIPath)
    {
      path = INIPath;
    }

    //지정한 섹션의 지정한 키에 지정한 값을 넣어줌
    public void IniWriteValue(string Section, string Key, string Value)
    {
      WritePrivateProfileString(Section, Key, Value, this.path);
    }

    //지정한 키를 읽음
    public string IniReadValue(string Section, string Key)
    {
      StringBuilder temp = new StringBuilder(255);
      // A missing key yields the empty default; values longer than the 255-character buffer come
      // back truncated.
      int i = GetPrivateProfileString(Section, Key, string.Empty, temp, 255, this.path);
      return temp.ToString();
    }
  }
}
