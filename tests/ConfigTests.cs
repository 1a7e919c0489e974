/*
 * Tests Config's registry load, update and save against the class key that Store recreates before
 * each test. Each test checks both the returned value and the message of the exception passed out.
 */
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
            // With the whole key gone, Load returns null rather than an empty config.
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
            // With the key present, either a missing value or truncated XML still yields an empty
            // Scales list. Only the message tells the two cases apart.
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
            // Update returns the same instance on success and replaces its Scales with the stored
            // numbers 0 and 3.
            Assert.Same(config, config.Update(Store.Guid, out ex));
            Assert.Equal(new[] { 0, 3 }, config.Scales.Select(scale => scale.LogicalNumber));
            var scales = config.Scales;
            Store.Reset(key: false);
            // Once the key is gone, Update returns null but leaves the previously loaded list
            // object in place.
            Assert.Null(config.Update(Store.Guid, out ex));
            Assert.Same(scales, config.Scales);
        }

        [Fact]
        public void SaveThenLoadGivesBackEveryField()
        {
            Store.Reset();
            var config = new Config();
            config.Scales.Add(new Scale { LogicalNumber = 5, Name = "A", Model = ScaleModel.Dibal500, IpBytes = new byte[] { 127, 0, 0, 1 }, Port = 5001, ScalesGroup = 2 });
            config.Scales.Add(new Scale { LogicalNumber = 6, Name = "B" });
            Exception ex;
            Assert.True(config.Save(Store.Guid, out ex));
            Assert.Null(ex);
            var loaded = Config.Load(Store.Guid, out ex).Scales;
            // IpBytes is joined into a string because anonymous-type equality would compare arrays
            // by reference.
            Func<Scale, object> fields = s => new { s.LogicalNumber, s.Name, s.Model, Ip = s.IpBytes == null ? null : string.Join(".", s.IpBytes), s.Port, s.ScalesGroup };
            Assert.Equal(config.Scales.Select(fields), loaded.Select(fields));
            // A scale saved without an address must load back with null IpBytes.
            Assert.Null(loaded[1].IpBytes);
        }

        [Fact]
        public void SaveWithoutClassKeyFailsAndAsksForReinstall()
        {
            Store.Reset(key: false);
            Exception ex;
            Assert.False(new Config().Save(Store.Guid, out ex));
            // Save reports a missing key with a different message from Load's.
            Assert.Equal("Конфигурация недоступна. Требуется реинсталляция", ex.Message);
        }
    }
}
