/*
 * Writes the given message to standard output through Console.WriteLine.
 */
using System;

namespace Api.Models.Log
{
    public class Log
    {
        public void RegistraLog(string mensaje, int tipo)
        {
            Console.WriteLine(mensaje);
        }
    }
}
