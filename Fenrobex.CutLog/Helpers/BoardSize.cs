/*
 * Holds a board's two cross-sections, the plain one and the "I" one, over one shared length, and
 * keeps both volumes in cubic length units current. Each setter reruns the matching recount, and
 * Length reruns both because it enters both products.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Fenrobex.CutLog.Optimization;

namespace Fenrobex.CutLog.Helpers
{
    /// <summary>
    /// Cross-section and length of a board with its volumes. Width and thickness are in main units
    /// (mm), length in length units (m); every size change recounts the volumes.
    /// </summary>
    [Serializable]
    public class BoardSize
    {
        /// <summary>
        /// Main units per length unit: 1000 mm in a m.
        /// </summary>
        public const double MainToLength = 1000;

        private double width;
        private double thickness;
        private double length;
        private double widthI;
        private double thicknessI;

        public BoardSize() { }

        /// <summary>
        /// Width and thickness go straight into the fields and Length is set last through its
        /// property, so the one recount it triggers already sees all three values. WidthI and
        /// ThicknessI stay 0 here, which leaves VolumeI at 0.
        /// </summary>
        public BoardSize(double w, double t, double l)
        {
            width = w;
            thickness = t;
            Length = l;
        }

        public double Width
        {
            get { return width; }
            set { width = value; recountVolume(); }
        }

        public double Thickness
        {
            get { return thickness; }
            set { thickness = value; recountVolume(); }
        }

        public double Length
        {
            get { return length; }
            set { length = value; recountVolume(); recountVolumeI(); }
        }

        public double WidthI
        {
            get { return widthI; }
            set { widthI = value; recountVolumeI(); }
        }

        public double ThicknessI
        {
            get { return thicknessI; }
            set { thicknessI = value; recountVolumeI(); }
        }

        [XmlIgnore]
        public double Volume { get; protected set; }

        [XmlIgnore]
        public double VolumeI { get; protected set; }

        [XmlIgnore]
        public SizeF SizeCutting { get; protected set; }

        public Product Product { get; set; }

        protected virtual void recountVolume()
        {
            // Both mm sizes are scaled to m before they are multiplied: a board 100 mm wide, 50 mm
            // thick and 4 m long gives 0.1 × 0.05 × 4 = 0.02.
            Volume = (Width / MainToLength) * (Thickness / MainToLength) * Length;
            SizeCutting = new SizeF((float)Width, (float)Thickness);
        }

        protected virtual void recountVolumeI()
        {
            VolumeI = (ThicknessI / MainToLength) * (WidthI / MainToLength) * Length;
        }

        /// <summary>
        /// Assigns through the target's setters, so the target's Volume, VolumeI and SizeCutting
        /// are recounted from the copied sizes rather than taken over.
        /// </summary>
        public void CopyOver(BoardSize to)
        {
            to.Width = this.Width;
            to.Thickness = this.Thickness;
            to.Length = this.Length;
            to.WidthI = this.WidthI;
            to.ThicknessI = this.ThicknessI;
            to.Product = this.Product;
        }
    }
}
