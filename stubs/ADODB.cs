// 替身：Windows 的 ADO 组件 ADODB.Stream（COM）。Mono 没有 COM，这里只实现 FileSet.WriteTextFileADO
// 与 Remote.SaveRemoteFile 调用的成员，用 System.IO 把文本（按 Charset 编码）或二进制数据写入文件。
using System;
using System.IO;
using System.Text;

namespace ADODB
{
    public enum StreamTypeEnum
    {
        adTypeBinary = 1,
        adTypeText = 2
    }

    public enum ConnectModeEnum
    {
        adModeUnknown = 0
    }

    public enum StreamOpenOptionsEnum
    {
        adOpenStreamUnspecified = -1
    }

    public enum StreamWriteEnum
    {
        adWriteChar = 0
    }

    public enum SaveOptionsEnum
    {
        adSaveCreateOverWrite = 2
    }

    /// <summary>
    /// 数据流：先写入内存，SaveToFile 时保存为文件
    /// </summary>
    public class Stream
    {
        private MemoryStream _Buffer;

        public StreamTypeEnum Type { get; set; } = StreamTypeEnum.adTypeText;

        public string Charset { get; set; } = "Unicode";

        public void Open(object Source, ConnectModeEnum Mode, StreamOpenOptionsEnum Options, string UserName, string Password)
        {
            _Buffer = new MemoryStream();
        }

        public void WriteText(string Data, StreamWriteEnum Options)
        {
            // The text is encoded without a byte order mark and Options is ignored, unlike ADO,
            // which writes a mark for Unicode and UTF-8 charsets.
            byte[] bytes = Encoding.GetEncoding(Charset).GetBytes(Data);
            _Buffer.Write(bytes, 0, bytes.Length);
        }

        public void Write(object Buffer)
        {
            byte[] bytes = (byte[])Buffer;
            _Buffer.Write(bytes, 0, bytes.Length);
        }

        public void SaveToFile(string FileName, SaveOptionsEnum Options)
        {
            // Options is ignored and the file is always overwritten.
            File.WriteAllBytes(FileName, _Buffer.ToArray());
        }

        public void Flush()
        {
        }

        public void Cancel()
        {
        }

        public void Close()
        {
            _Buffer.Dispose();
            _Buffer = null;
        }
    }

    /// <summary>
    /// ADO 中 Stream 的可创建类名
    /// </summary>
    public class StreamClass : Stream
    {
    }
}
