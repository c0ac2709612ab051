/*
 * Carries a single success flag as the reply to a ping.
 */
using System;

namespace AlbeNor.Model.API
{
    public class PingDTO
    {
        public Boolean Success { get; set; }
    }
}
