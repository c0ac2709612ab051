/*
 * Pairs a database name with its status text.
 */
using System;

namespace AlbeNor.Model.API
{
    public class DbStatusDTO
    {        
        public  String DbName { get; set; }
        public String Status { get; set; }
    }
}
