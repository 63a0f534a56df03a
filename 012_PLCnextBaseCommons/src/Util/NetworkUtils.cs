using System;
using System.Net;
using System.Globalization;

namespace PLCnextBase.Commons.Util
{
    /// <summary>
    /// This class represents an encapsulation for all network utilities
    /// </summary>
    public class NetworkUtils
    {
        #region public methods
        /// <summary>
        /// Converts IP Address from a string representation to an unsigned 32bit value.
        /// </summary>
        /// <param name="address">IPv4 address given in form: xxx.xxx.xxx.xxx (L => H)</param>
        /// <returns>Converted IPv4 address as unsigned integer (L => H)</returns>
        public static uint IPv4ToUint32(string address)
        {
            uint ret = 0;
            
            String[] dottedDecimal = address.Split('.');

            // Check if each of the four segments is at least one number, 
            // and most 3 of them with a number range of 1...3

            if (dottedDecimal.Length == 4 &&
                (dottedDecimal[0].Length >= 1 && dottedDecimal[0].Length <= 3) &&
                (dottedDecimal[1].Length >= 1 && dottedDecimal[1].Length <= 3) &&
                (dottedDecimal[2].Length >= 1 && dottedDecimal[2].Length <= 3) &&
                (dottedDecimal[3].Length >= 1 && dottedDecimal[3].Length <= 3))
            {
                UInt32 number1, number2, number3, number4;

                // 1. Parse all four segments to UInt32
                number1 = UInt32.Parse(dottedDecimal[0]);
                number2 = UInt32.Parse(dottedDecimal[1]);
                number3 = UInt32.Parse(dottedDecimal[2]);
                number4 = UInt32.Parse(dottedDecimal[3]);

                // 2. Check if any number is larger than 255 which is invalid
                if (number1 >= 0 && number1 <= 255 &&
                    number2 >= 0 && number2 <= 255 &&
                    number3 >= 0 && number3 <= 255 &&
                    number4 >= 0 && number4 <= 255)
                {
                    // 3. convert IP to uint32
                    number1 = (number1 << 24);
                    number2 = (number2 << 16);
                    number3 = (number3 << 8);
                    ret = number1 + number2 + number3 + number4;
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts a given IP Address given in uint32 to string with
        /// dotted-decimal.
        /// </summary>
        /// <param name="address">IPv4 address (U: 32 bit)</param>
        /// <returns>IPv4 address in form: xxx.xxx.xxx.xxx</returns>
        public static String Uint32ToIPv4(uint address)
        {
            // Reverses IPv4ToUint32: the highest byte is printed first.
            return String.Format("{0}.{1}.{2}.{3}", (address & 0xFF000000) >> 24, (address & 0xFF0000) >> 16, (address & 0xFF00) >> 8, address & 0xFF);
        }

        /// <summary>
        /// Check if given IP Address is in the boundries.
        /// </summary>
        /// <param name="address">FQIP of IP Address</param>
        /// <returns>true, if everything is okay, and false, if not.</returns>
        public static bool IsValidIPv4Address(string address)
        {
            bool ret = false;
            try
            {
                // IPAddress.Parse also accepts IPv6 text and short numeric forms, so the address
                // family and the four dotted parts are checked as well.
                IPAddress parsedAddress = IPAddress.Parse(address);
                ret = parsedAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                      address.Split('.').Length == 4;
            }
            catch (Exception e)
            {
            }

            return ret;
        }

        /// <summary>
        /// Calculates IPv4 network address with given IP and subnetmask.
        /// </summary>
        /// <param name="ip">IP address (H => L)</param>
        /// <param name="subnetmask">Subnetmask (H => L)</param>
        /// <returns>Network address (H => L)</returns>
        public static uint GetIPv4NetworkAddress(uint ip, uint subnetmask)
        {
            uint networkaddress;
            networkaddress = ip & subnetmask;

            return networkaddress;
        }

        /// <summary>
        /// Calculates IPv4 broadcast address with given IP and subnetmask.
        /// </summary>
        /// <param name="ip">IP address (H => L)</param>
        /// <param name="subnetmask">Subnetmask (H => L)</param>
        /// <returns>Broadcast address (H => L)</returns>
        public static uint GetIPv4BroadcastAddress(uint ip, uint subnetmask)
        {
            uint broadcastaddress;

            subnetmask = ~subnetmask;
            broadcastaddress = ip | subnetmask;

            return broadcastaddress;
        }

        // IPv6 methods

        /// <summary>
        /// Converts a given IPv6 Address given in two uint64 values to string with
        /// colon-separated hexadecimal groups.
        /// </summary>
        /// <param name="addressPart1">Upper 64 bit of the IPv6 address</param>
        /// <param name="addressPart2">Lower 64 bit of the IPv6 address</param>
        /// <returns>IPv6 address in form: x:x:x:x:x:x:x:x</returns>
        public static String Uint64ToIPv6(ulong addressPart1, ulong addressPart2)
        {
            // Groups print as uppercase hex without leading zeros or "::" compression, e.g.
            // "FE80:0:0:0:0:0:0:1".
            return String.Format("{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}", 
                ((addressPart1 & 0xFFFF000000000000) >> 48).ToString("X"),
                ((addressPart1 & 0xFFFF00000000) >> 32).ToString("X"),
                ((addressPart1 & 0xFFFF0000) >> 16).ToString("X"),
                ((addressPart1 & 0xFFFF)).ToString("X"),
                ((addressPart2 & 0xFFFF000000000000) >> 48).ToString("X"), 
                ((addressPart2 & 0xFFFF00000000) >> 32).ToString("X"),
                ((addressPart2 & 0xFFFF0000) >> 16).ToString("X"),
                ((addressPart2 & 0xFFFF)).ToString("X"));
        }

        /// <summary>
        /// Check if given IP Address is in the boundries.
        /// </summary>
        /// <param name="address">FQIP of IP Address</param>
        /// <returns>true, if everything is okay, and false, if not.</returns>
        public static bool IsValidIPv6Address(string address)
        {
            bool ret = true;
            
            try
            {
                string[] parts = address.Split(':');
                // Exactly eight groups are required, so compressed forms with "::" are rejected.
                if ( parts.Length != 8 )
                {
                    return false;
                }
                else
                {
                    foreach( string addr_part in parts )
                    {
                        // A parse failure or overflow lands in the catch and returns false.
                        int part = Int32.Parse( addr_part, NumberStyles.HexNumber );
                        ret &= ((0 <= part) && (part <= 0xFFFF));
                    }
                }
            }
            catch( Exception e )
            {
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Converts MAC Address from a string representation to an unsigned 64bit value.
        /// </summary>
        /// <param name="address">MAC address given in form: xx::xx::xx::xx::xx::xx (L => H)</param>
        /// <returns>Converted MAC address as unsigned integer (L => H)</returns>
        public static ulong MacToUint64( string address )
        {
            // The first part ends up in the highest of the six bytes; parts beyond the sixth are
            // ignored.
            string[] addr_parts = address.Split(':');
            ulong ret = 0;

            int parts = 0;
            foreach( string part in addr_parts )
            {
                // Byte.Parse throws on a part that is not one hex byte; this method does not catch
                // it.
                ret |= Byte.Parse(part,NumberStyles.HexNumber);
                ++parts;

                // Stops before the final shift so six bytes fill exactly 48 bits.
                if (6 == parts) break;

                ret <<= 8;
            }

            return ret;
        }

        /// <summary>
        /// Check if given MAC Address is in the boundries.
        /// </summary>
        /// <param name="address">FQIP of MAC Address</param>
        /// <returns>true, if everything is okay, and false, if not.</returns>
        public static bool IsValidMacAddress(string address)
        {
            bool ret = true;

            try
            {
                string[] addr_parts = address.Split(':');

                // Do have the right amount of parts?...
                if (6 != addr_parts.Length)
                {
                    ret = false;
                }
                else if ((addr_parts[0].Length >= 1 && addr_parts[0].Length <= 2) &&
                         (addr_parts[1].Length >= 1 && addr_parts[1].Length <= 2) &&
                         (addr_parts[2].Length >= 1 && addr_parts[2].Length <= 2) &&
                         (addr_parts[3].Length >= 1 && addr_parts[3].Length <= 2) &&
                         (addr_parts[4].Length >= 1 && addr_parts[4].Length <= 2) &&
                         (addr_parts[5].Length >= 1 && addr_parts[5].Length <= 2))
                {
                    // ... but also make sure the parts have correct values
                    foreach (string addr_part in addr_parts)
                    {
                        int part = Int32.Parse(addr_part, NumberStyles.HexNumber);
                        ret &= ((0 <= part) && (part <= 0xFF));
                    }
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception e)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Converts a given MAC Address given in uint64 to string with
        /// colon-separated hexadecimal bytes.
        /// </summary>
        /// <param name="address">MAC address (U: 64 bit)</param>
        /// <returns>MAC address in form: xx:xx:xx:xx:xx:xx</returns>
        public static String Uint64ToMac(ulong address)
        {
            // Only the low 48 bits are printed, as six uppercase two-digit hex bytes.
            return String.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                ((address & 0xFF0000000000) >> 40).ToString("X2"),
                ((address & 0xFF00000000) >> 32).ToString("X2"),
                ((address & 0xFF000000) >> 24).ToString("X2"),
                ((address & 0xFF0000) >> 16).ToString("X2"),
                ((address & 0xFF00) >> 8).ToString("X2"),
                ((address & 0xFF)).ToString("X2"));
        }

        /// <summary>
        /// Check if given IP subnet is in the boundries.
        /// </summary>
        /// <param name="sSubnetMask">IP subnet mask</param>
        /// <returns>valid: true, invalid: false</returns>
        public static bool IsValidIPv4SubnetMask(string sSubnetMask)
        {
            bool bRet = false;
            try
            {
                //Get each subnet part to check them
                //incase a subnet part is greater than 255
                //then the subnet is invalid
                string[] dottedDecimal = sSubnetMask.Split('.');
                // The four octets are packed into one 32-bit value, first octet highest.
                if (dottedDecimal.Length == 4)
                {
                    uint[] calculator = new uint[2];
                    calculator[0] = 0;
                    calculator[1] = 0x80000000;

                    for (int i = 0; i < 4; ++i)
                    {
                        uint part = uint.Parse(dottedDecimal[i]);
                        if (part >= 0 && part <= 255)
                        {
                            calculator[0] |= part;
                        }
                        else
                        {
                            // An octet above 255 stores 0xAA, whose alternating bits can never
                            // pass the contiguity test below.
                            calculator[0] |= 0xAA;
                        }

                        if(i<3)
                        {
                            calculator[0] = calculator[0]<<8;
                        }
                    }
                    for (int i = 0; i <= 32; ++i)
                    {
                        if ((calculator[0] & calculator[1]) > 0)
                        {                            
                            calculator[0] <<= 1;
                        }
                        else if (calculator[0] == 0)
                        {
                            bRet = true;
                            break;
                        }
                        else
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                bRet = false;
            }

            return bRet;
        }
        #endregion
    }
}
