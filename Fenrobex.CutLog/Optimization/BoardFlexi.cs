/*
 * Describes a board size that CountRounding can reduce at its edges from a log's diameters and the
 * product's MaxRounding, possibly shortening Length, and then setting IsWaney and the DeltaSaw
 * values. Assigning the private volume or volumeI properties triggers recountVolume or
 * recountVolumeI, which rebuild the inherited Volume and VolumeI as the full rectangular section
 * times length minus twice the stored correction. Prices multiply a Product price by Volume or
 * VolumeI and switch to the W price when IsWaney is set. Clone makes a shallow copy and counts
 * calls in a static counter, while CopyOver copies base fields and then this class's public
 * properties onto another instance.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

using Fenrobex.CutLog.Helpers;
using Fenrobex.CutLog.Optimization.UPS.SawingSet.v1_0;

namespace Fenrobex.CutLog.Optimization
{
    [Serializable]
    [XmlRoot("BoardFlexi")]
    public sealed class BoardFlexi : BoardSize, ICloneable
    {
        /// <summary>
        /// Shared by all instances and incremented on each Clone call.
        /// </summary>
        public static int CloneCount = 0;

        private double _volume;
        private double _volumeI;
        /// <summary>
        /// Stays -1 until assigned; ToString prints it as the ID.
        /// </summary>
        private int _SizeUniqueID = -1;

        // XML properties (Don't change anything)
        public Optimization.UPS.BoardType BT { get; set; } = Optimization.UPS.BoardType.Center;

        [XmlAttribute("Draw")]
        public bool Draw { get; set; } = true;

        // Constructors
        public BoardFlexi() : base() { }
        public BoardFlexi(double w, double t, double l) : base(w, t, l) { }

        /// <summary>
        /// Every assignment, even of the same value, recomputes Volume and SizeCutting through
        /// recountVolume.
        /// </summary>
        private double volume
        {
            get
            {
                return _volume;
            }
            set
            {
                _volume = value;
                recountVolume();
            }
        }

        private double volumeI
        {
            get
            {
                return _volumeI;
            }
            set
            {
                _volumeI = value;
                recountVolumeI();
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so reference-typed fields are shared with the original.
        /// </summary>
        public object Clone()
        {
            CloneCount++;
            return MemberwiseClone();
        }

        /// <returns>Returns true on failure</returns>
        public bool CountRounding(double D, double rounding, double minimumLenght, bool fixedRound, double waneyTolerance, double SED, double LED)
        {
            // Outputs are reset first, so every failure return below leaves IsWaney false and all
            // three deltas at zero, though Length may already have been shortened.
            IsWaney = false;
            DeltaSawFront = 0;
            DeltaSawThickness = 0;
            DeltaSawWidth = 0;

            // A diameter above the large end cannot be met anywhere along the log.
            if (D > LED)
            {
                return true;
            }

            // Dividing a diameter by this halves it and scales it by MainToLength, giving a radius
            // in length units; with MainToLength 1000, a diameter of 300 gives 0.15.
            double decrease = 2 * MainToLength;

            double reduceRate = SED / decrease;

            // Fixing SurfaceRounding
            volume = 0;
            // Zeroing both corrections rebuilds Volume and VolumeI through the setters without the
            // previous reduction before the ratio at DeltaI is taken.
            volumeI = 0;
            /**
             * 0) Fit the correct reduceRate by checking diameter against SED
             */
            if (D > SED && SED != LED)
            {


                // fixedLength is where the radius grows from SED to D along the log; with Length
                // 5, SED 200, LED 300 and D 220 it is 5 - 20*5/100 = 4.
                double fixedReduceRate = (LED - SED) / (Length * decrease);
                double fixedLength = Length - (D - SED) / (fixedReduceRate * decrease);


                // Rounds down to a multiple of rounding: 4.3 with rounding 0.5 becomes 4.0.
                fixedLength = Math.Round(fixedLength - (fixedLength % rounding), 3);

                if (fixedLength < minimumLenght)
                {
                    return true;
                }

                // Moves reduceRate to the radius at the new end; in the example above,
                // (5-4)*20/decrease + 200/decrease gives 220/decrease, which is sedRadius.
                reduceRate = (Length - fixedLength) * fixedReduceRate + reduceRate;
                Length = fixedLength;
            }

            double ledRadius = LED / decrease;
            double sedRadius = D / decrease;

            double heightMain = Width / decrease;

            // Each leg is the other side of a right triangle whose hypotenuse is a radius and
            // whose first side is heightMain or sedRadius.
            double midledLeg = Math.Sqrt((reduceRate * reduceRate) - (heightMain * heightMain));
            double ledLeg = Math.Sqrt((ledRadius * ledRadius) - (heightMain * heightMain));

            double midsedLeg = Math.Sqrt((reduceRate * reduceRate) - (sedRadius * sedRadius));
            double sedLeg = Math.Sqrt((ledRadius * ledRadius) - (sedRadius * sedRadius));

            // deltaRate is how much the leg grows per unit length from the current end to the LED
            // end; surplusRate is how far sedRadius stands beyond midledLeg.
            double deltaRate = ((Math.Sqrt((ledRadius * ledRadius) - (heightMain * heightMain)) - midledLeg) / Length);
            double surplusRate = (sedRadius - midledLeg);


            // Without taper the reduction runs the whole board; otherwise it runs the length over
            // which the surplus shrinks to zero.
            double useRate = SED == LED ? Length : (surplusRate / deltaRate);

            // MaxRounding scaled into the same units as the radii.
            double maxRounding = Product.MaxRounding / MainToLength;

            if (surplusRate > maxRounding)
            {
                // A surplus over the limit fails when no reduction is allowed or the log has no
                // taper to shorten along.
                if (maxRounding == 0 || SED == LED)
                {
                    volume = 0;
                    volumeI = 0;
                    return true;
                }

                // The length to cut so that the surplus falls to exactly maxRounding.
                double fixedSureRate = (surplusRate - maxRounding) / deltaRate;


                useRate -= fixedSureRate;

                // Keeps the pre-shortening length for the interpolation of reduceRate below.
                double length = Length;

                Length -= fixedSureRate;

                double roundLength = Math.Round(Length - (Length % rounding), 3);

                // The rounding remainder is also removed from useRate, keeping it consistent with
                // the shortened Length.
                useRate -= Length - roundLength;

                // Moves reduceRate linearly toward ledRadius by the fraction of the original
                // length that was cut off.
                reduceRate = reduceRate + ((ledRadius - reduceRate) / length * (length - roundLength));

                // Fails when the shortened end's radius is under half of D (sedRadius).
                if (sedRadius > reduceRate)
                {
                    return true;
                }

                Length = roundLength;

                // Legs are recomputed with the new reduceRate before the angles and areas use
                // them.
                midledLeg = Math.Sqrt((reduceRate * reduceRate) - (heightMain * heightMain));

                midsedLeg = Math.Sqrt((reduceRate * reduceRate) - (sedRadius * sedRadius));

                ledLeg = Math.Sqrt((ledRadius * ledRadius) - (heightMain * heightMain));

                sedLeg = Math.Sqrt((ledRadius * ledRadius) - (sedRadius * sedRadius));
            }

            // With fixedRound, a remaining surplus too far from maxRounding fails: surplus 0.02,
            // limit 0.03 and tolerance 0.005 differ by 0.01, which exceeds 0.005.
            if (Math.Abs(Math.Abs(sedRadius - midledLeg) - maxRounding) > waneyTolerance)
            {
                if (fixedRound)
                {
                    return true;
                }
            }

            // Angles are converted to degrees; the segment formulas below convert them back.
            double angleSED = Math.Atan(heightMain / midledLeg) * 180 / Math.PI;
            double angleRED = Math.Atan(midsedLeg / sedRadius) * 180 / Math.PI;

            double angleLED = Math.Atan(heightMain / ledLeg) * 180 / Math.PI;
            double angleRLED = Math.Atan(sedLeg / sedRadius) * 180 / Math.PI;

            // Each term is a circular segment area: sector area pi*r*r*angle/360 minus triangle
            // area r*r/2*sin(angle).
            double trapSED = (Math.PI * reduceRate * reduceRate * (angleSED - angleRED) / 360) - (reduceRate * reduceRate / 2 * Math.Sin(Math.PI * (angleSED - angleRED) / 180));
            double trapLED = (Math.PI * ledRadius * ledRadius * (angleLED - angleRLED) / 360) - (ledRadius * ledRadius / 2 * Math.Sin(Math.PI * (angleLED - angleRLED) / 180));

            // Triangle area at each end, minus the segment, leaves the edge area removed there.
            double sup = (sedRadius - midledLeg) * (heightMain - midsedLeg) / 2;
            double sup2 = (sedRadius - ledLeg) * (heightMain - sedLeg) / 2;

            sup = sup - trapSED;
            sup2 = sup2 - trapLED;

            // The ratio lets volumeI scale in proportion to volume.
            double DeltaI = VolumeI / Volume;

            // One third of the end area times length, as for a pyramid, less the part of that
            // shape lying beyond the board's end.
            if (Length < useRate)
            {
                volume = (sup * useRate / 3) - (sup2 * (useRate - Length) / 3);
            }
            else
            {
                // Without taper the removed area is a prism, sup times Length; otherwise a pyramid
                // over useRate.
                volume = sup * (SED == LED ? Length : useRate) / (SED == LED ? 1 : 3);
            }

            volumeI = DeltaI * volume;

            // The edge area removed at the end face.
            DeltaSawFront = sup;

            if (SED == LED)
            {
                DeltaSawThickness = (heightMain - midsedLeg) * Length;
                DeltaSawWidth = (sedRadius - midledLeg) * Length;
            }
            else
            {
                DeltaSawThickness = (heightMain - midsedLeg) * useRate / 2;
                DeltaSawWidth = (sedRadius - midledLeg) * useRate / 2;

                if (Length < useRate)
                {
                    DeltaSawThickness = DeltaSawThickness - (heightMain - sedLeg) * (useRate - Length) / 2;
                    DeltaSawWidth = DeltaSawWidth - (sedRadius - ledLeg) * (useRate - Length) / 2;
                }
            }

            // Only the success path sets IsWaney and returns false.
            IsWaney = true;

            return false;
        }

        public override string ToString()
        {
            return string.Format("{0}x{1}/{2} (ID:{3})", Thickness, Width, Length, SizeUniqueID);
        }

        public int BoardSegmentCutID { get; set; }

        [XmlAttribute("CoreBoard")]
        public bool CoreBoard { get; set; }

        [XmlAttribute("DeltaSawFront")]
        public double DeltaSawFront { get; set; }

        [XmlAttribute("DeltaSawThickness")]
        public double DeltaSawThickness { get; set; }

        [XmlAttribute("DeltaSawWidth")]
        public double DeltaSawWidth { get; set; }

        /// <summary>
        /// A NaN sum fails the &gt;= test, so it yields 0.
        /// </summary>
        public double Diagonal
        {
            get
            {
                double diag2 = Width * Width + Thickness * Thickness;
                if (diag2 >= 0)
                {
                    return Math.Sqrt(diag2);
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool FirstPassBoard { get; set; }

        public bool IgnoreBoardOnDraw { get; set; }

        [XmlAttribute("IsRadialBoard")]
        public bool IsRadialBoard { get; set; }

        [XmlAttribute("IsWaney")]
        public bool IsWaney { get; set; }

        public double PriceMiddleBoard
        {
            get
            {
                return PriceMiddleT * Volume;
            }
        }

        public double PriceMiddleBoardI
        {
            get
            {
                return PriceMiddleT * VolumeI;
            }
        }

        /// <summary>
        /// IsWaney selects the W price; PriceMiddleBoard and PriceMiddleBoardI multiply this by
        /// Volume and VolumeI.
        /// </summary>
        public double PriceMiddleT
        {
            get
            {
                if (!IsWaney)
                {
                    return Product.PriceMiddle;
                }
                else
                {
                    return Product.PriceMiddleW;
                }
            }
        }

        public double PriceSideBoard
        {
            get
            {
                return PriceSideT * Volume;
            }
        }

        public double PriceSideBoardI
        {
            get
            {
                return PriceSideT * VolumeI;
            }
        }

        /// <summary>
        /// Same choice for side prices, used by PriceSideBoard and PriceSideBoardI.
        /// </summary>
        public double PriceSideT
        {
            get
            {
                if (!IsWaney)
                {
                    return Product.PriceSide;
                }
                else
                {
                    return Product.PriceSideW;
                }
            }
        }

        [XmlAttribute("Qty")]
        public byte QTY { get; set; }

        [XmlAttribute("SegmentID")]
        public int SegmentID { get; set; }

        /// <summary>
        /// QTY is a byte, so 0 to 255; QTY 3 and Volume 0.012345 give 0.037035, rounded to 0.0370.
        /// </summary>
        public double VolumeQTY
        {
            get
            {
                return Math.Round(QTY * Volume, 4, MidpointRounding.AwayFromZero);
            }
        }

        [XmlAttribute("SizeUniqueID")]
        public int SizeUniqueID
        {
            get
            {
                return _SizeUniqueID;
            }
            set
            {
                _SizeUniqueID = value;
            }
        }

        /// <summary>
        /// Width 100, Thickness 50, MainToLength 1000 and Length 4 give 0.1*0.05*4 = 0.02, minus
        /// twice the stored correction.
        /// </summary>
        protected override void recountVolume()
        {
            Volume = ((Width / MainToLength) * (Thickness / MainToLength) * Length) - (volume * 2);
            SizeCutting = new SizeF((float)Width, (float)Thickness);
        }

        protected override void recountVolumeI()
        {
            // Uses ThicknessI and WidthI in place of the sawn sizes, minus twice volumeI.
            VolumeI = ((ThicknessI / MainToLength) * (WidthI / MainToLength) * Length) - (volumeI * 2);
        }

        /// <summary>
        /// Copies base fields first, then each public property of this class; the private
        /// corrections are not copied.
        /// </summary>
        public void CopyOver(BoardFlexi to)
        {
            base.CopyOver(to);

            to.BoardSegmentCutID = this.BoardSegmentCutID;
            to.CoreBoard = this.CoreBoard;
            to.DeltaSawFront = this.DeltaSawFront;
            to.DeltaSawThickness = this.DeltaSawThickness;
            to.DeltaSawWidth = this.DeltaSawWidth;
            to.BT = this.BT;
            to.Draw = this.Draw;
            to.FirstPassBoard = this.FirstPassBoard;
            to.IgnoreBoardOnDraw = this.IgnoreBoardOnDraw;
            to.IsRadialBoard = this.IsRadialBoard;
            to.IsWaney = this.IsWaney;
            to.QTY = this.QTY;
            to.SegmentID = this.SegmentID;
            to.SizeUniqueID = this.SizeUniqueID;
        }
    }
}
