using System;
using System.Linq;
using PKIWeb.PKIService;

namespace PKIWeb
{
    public class SMFG
    {
        public SMFG()
        {

        }

        /// <summary>
        /// Returns SUCCESS unless the reply contains "ERROR " or fails to parse (FAIL, reply copied to
        /// response) or something throws (ERR_EXCEPTION, message copied to response); response is
        /// left untouched on success.
        /// </summary>
        public static IDTechSDK.RETURN_CODE DeviceClientCerts(string serialnum, ref string[] certlist, ref string[] certvalue, ref string response)
        {
            IDTechSDK.RETURN_CODE retc = IDTechSDK.RETURN_CODE.SUCCESS;

            try
            {
                string parserData = "";
               
                string SiteUserName = System.Environment.UserDomainName + @"\" + System.Environment.UserName;

                PKIService.CertService objSvc = new PKIService.CertService();

                PKIService.SecuredWebServiceHeader headerValue = new PKIService.SecuredWebServiceHeader();
                headerValue.Username = SiteUserName;
                headerValue.Password = "";
                // The one serial number fills both the device and the certificate serial fields of
                // the header.
                headerValue.DeviceSerialNumber = serialnum;
                headerValue.CertSerialNumber = serialnum;
                headerValue.ProductName = "PKI";
                objSvc.SecuredWebServiceHeaderValue = headerValue;



                // From here on the caller's arrays are replaced, so a later FAIL or ERR_EXCEPTION
                // still leaves the caller holding these new arrays.
                certlist = new string[1];
                certvalue = new string[1];

                parserData = objSvc.DeviceClientCerts();

                XML objPar = new XML();

                // Checked before parsing, so an error reply is never handed to the parser.
                if (parserData.Contains("ERROR "))
                {
                    response = parserData;
                    retc = IDTechSDK.RETURN_CODE.FAIL;
                }
                else
                {
                    // certvalue gets two slots before parsing, while certlist keeps one.
                    Array.Resize(ref certvalue, 2);

                   // A reply that fails to parse is a failure too.
                   bool  eret = objPar.ParseXMLString(parserData, "<sstatus>", ref certlist, ref certvalue);
                   if (!eret)
                   {
                       response = parserData;
                       retc = IDTechSDK.RETURN_CODE.FAIL;
                   }

                }

            }
            catch (Exception ex)
            {
                response = "ERROR " + ex.Message;
                retc = IDTechSDK.RETURN_CODE.ERR_EXCEPTION;
            }

            return retc;
        }

    }
}
