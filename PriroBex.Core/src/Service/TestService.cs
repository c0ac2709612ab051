/*
 * Keeps three string overrides, a date string and two identifiers, on one lazily created shared
 * instance. Every getter and setter reads PriroBexProdConf.IsDebugMenuAvailable on each call
 * rather than once. A value stored while the flag was true stays in its field, so it reads back
 * again whenever the flag is true later.
 */
using PriroBex.Core.Conf;

namespace PriroBex.Core.Service
{
    public class TestService
    {
        /// <summary>
        /// Being private, this constructor leaves Instance as the only source of an object.
        /// </summary>
        private TestService() { }

        private static TestService _Instance;
        public static TestService Instance
        {
            get
            {
                // The object is built on the first read and the same one is returned to every
                // later caller.
                if (_Instance == null)
                {
                    _Instance = new TestService();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Starts as null, so each getter returns null until its setter runs with the flag on.
        /// </summary>
        private string _OverrideDateString ;
        public string OverrideDateString
        {
            get
            {
                if (PriroBexProdConf.IsDebugMenuAvailable)
                {
                    return _OverrideDateString;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (PriroBexProdConf.IsDebugMenuAvailable)
                {
                    _OverrideDateString = value;
                }
            }
        }

        private string _OverrideLIN;
        public string OverrideLIN
        {
            get
            {
                if (PriroBexProdConf.IsDebugMenuAvailable)
                {
                    return _OverrideLIN;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (PriroBexProdConf.IsDebugMenuAvailable)
                {
                    _OverrideLIN = value;
                }
            }
        }

        private string _OverrideNIN;
        public string OverrideNIN
        {
            get
            {
                if (PriroBexProdConf.IsDebugMenuAvailable)
                {
                    return _OverrideNIN;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (PriroBexProdConf.IsDebugMenuAvailable)
                {
                    _OverrideNIN = value;
                }
            }
        }
    }
}
