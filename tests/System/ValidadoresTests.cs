/*
 * Checks the CPF, CNPJ and SP state registration validators: each accepts one valid number in
 * formatted form and rejects the same number with only its last digit raised by one.
 */
using System.Landix;
using Xunit;

namespace Tests
{
    public class ValidadoresTests
    {
        [Fact]
        public void CPF_AceitaValidoERecusaDigitoErrado()
        {
            Assert.True(Ldx_CPF.Valida("529.982.247-25"));
            Assert.False(Ldx_CPF.Valida("529.982.247-24"));
        }

        [Fact]
        public void CNPJ_AceitaValidoERecusaDigitoErrado()
        {
            Assert.True(Ldx_CNPJ.Valida("11.222.333/0001-81"));
            Assert.False(Ldx_CNPJ.Valida("11.222.333/0001-82"));
        }

        [Fact]
        public void IE_AceitaValidaDeSPERecusaDigitoErrado()
        {
            Assert.True(Ldx_IE.Valida("110.042.490.114", "SP"));
            Assert.False(Ldx_IE.Valida("110.042.490.115", "SP"));
        }
    }
}
