using System.IO;
using System.Landix;
using Xunit;

public class S3ZipSenhaTests
{
    [Fact]
    public void CompactaComSenha_SoDescompactaComASenha()
    {
        string dir = Path.Combine(Path.GetTempPath(), "s3zip_" + Path.GetRandomFileName()) + "/";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "pckdb.db3", "conteudo");

        Assert.True(Ldx_File.CompactaComSenha(dir + "pckdb.db3", dir + "b.zip", "pckdb.db3", "s1"));
        File.Delete(dir + "pckdb.db3");

        string msg = "";
        Assert.False(Ldx_File.DescompactaArquivoZipComSenha(dir + "b.zip", dir, ref msg, "errada", "pckdb.db3"));
        Assert.NotEqual("", msg);
        Assert.True(Ldx_File.DescompactaArquivoZipComSenha(dir + "b.zip", dir, ref msg, "s1", "pckdb.db3"));
        Assert.Equal("conteudo", File.ReadAllText(dir + "pckdb.db3"));
    }
}
