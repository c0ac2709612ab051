/*
 * Checks that a result code read from JSON by name compares equal to its registered instance with
 * ==, and that a name not registered or cased differently is refused: by FromString with
 * InvalidCastException, by deserialization with a JsonException.
 */
using System;
using AlbeNor.Model.API;
using AlbeNor.Model.API.News;
using Newtonsoft.Json;
using Xunit;

namespace PriroBex.Tests
{
    public class ResultCodeTests
    {
        [Fact]
        public void AKnownNameReadsAsItsRegisteredCode()
        {
            var json = @"{""metadata"":{""customResult"":{""ResultCode"":""ReachabilityError""}},""results"":[]}";

            var response = JsonConvert.DeserializeObject<GenericRestResponseDTO<NewsDTO, GetNewsResult>>(json);

            Assert.True(response.metadata.customResult.ResultCode == GetNewsResultCode.ReachabilityError);
            Assert.False(response.metadata.customResult.ResultCode == GetNewsResultCode.Success);
        }

        [Fact]
        public void AnUnknownOrMiscasedNameIsRefused()
        {
            Assert.Throws<InvalidCastException>(() => GetNewsResultCode.FromString("success"));
            Assert.ThrowsAny<JsonException>(() =>
                JsonConvert.DeserializeObject<GetNewsResult>(@"{""ResultCode"":""Unheard""}"));
        }
    }
}
