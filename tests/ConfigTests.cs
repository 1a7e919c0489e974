using System;
using System.Linq;
using LorleLix;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        [Fact]
        public void LoadWithoutClassKeyGivesNullAndAsksForReinstall()
        {
            Store.Reset(key: false);
            Exception ex;
            Assert.Null(Config.Load(Store.Guid, out ex));
            Assert.Equal("Конфигурация не может быть загружена. Требуется реинсталляция", ex.Message);
        }

        [Theory]
        [InlineData(null, "Конфигурация не найдена, но будет создана при первом сохранении")]
        [InlineData("<Config><Scales>", "Конфигурация не может быть загружена")]
        public void LoadWithoutReadableValueGivesEmptyConfigAndMessage(string value, string message)
        {
            Store.Reset(value);
            Exception ex;
            Assert.Empty(Config.Load(Store.Guid, out ex).Scales);
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void UpdateReplacesScalesAndKeepsThemWhenTheKeyIsGone()
        {
            Store.Reset(Store.TwoScales);
            var config = new Config();
            Exception ex;
            Assert.Same(config, config.Update(Store.Guid, out ex));
            Assert.Equal(new[] { 0, 3 }, config.Scales.Select(scale => scale.LogicalNumber));
            var scales = config.Scales;
            Store.Reset(key: false);
            Assert.Null(config.Update(Store.Guid, out ex));
            Assert.Same(scales, config.Scales);
        }
    }
}
