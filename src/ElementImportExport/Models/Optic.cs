/*
 * Serializable set of six material light coefficients: ambient, diffuse, emission, shininess,
 * specularity and transparency, each a plain double.
 */
using System;

namespace ElementImportExport.Models
{
    [Serializable]
    public class Optic
    {
        public double Ambient { get; set; }
        public double Diffuse { get; set; }
        public double Emission { get; set; }
        public double Shininess { get; set; }
        public double Specularity { get; set; }
        public double Transparency { get; set; }
    }
}
