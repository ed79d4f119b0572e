/*
 * Declares an assembly attribute whose string constructor keeps nothing, and applies it once with
 * "PKIWeb".
 */
using System;
using System.Runtime.CompilerServices;

[assembly: PKIWeb.AssemblyInfoAttribute("PKIWeb")]
namespace PKIWeb
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
