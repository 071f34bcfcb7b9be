/*
 * Serializable holder for one list of strings, which stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace PelnoDor.Models
{
    [Serializable]
    public class DLH
    {
        public List<string> S { get; set; }

        public DLH()
        {
        }
    }
}
