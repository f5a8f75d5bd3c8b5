/*
 * Holds an image name and an SVG colour as a value, and builds a DevExpress SVG image from them.
 * CreateSvgImage returns null for a blank name or a non-SVG image, and returns the loaded image as
 * is for the default colour. For any other colour it builds a new root with the same size and view
 * box, then adds a recoloured deep copy of each element of the source root.
 */
using System;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils.Svg;

namespace VELTETOR.Enterprise.BusinessModelling.UI;

public class KnownImage {
    
    /// <summary>
    /// Each access returns a new instance with a null Name, so CreateSvgImage on it returns null.
    /// </summary>
    public static KnownImage Empty => new KnownImage();
    
    public string Name { get; }
    public SvgImageColor Color { get; }
    
    private KnownImage() {
        
    }
    
    public KnownImage(string imageName, SvgImageColor color= SvgImageColor.Default) {
        this.Name = imageName;
        this.Color = color;
    }
    
    public override int GetHashCode() {
        // The hash uses only Name, so instances that differ only in colour share a hash but stay
        // unequal.
        return Name?.GetHashCode() ?? 0;
    }

    public override bool Equals(object? obj) {
        return obj is KnownImage kn && kn.Name==this.Name && kn.Color == this.Color;
    }

    public SvgImage? CreateSvgImage() {
        if(string.IsNullOrWhiteSpace(this.Name)) return null;
        
        var imageInfo = ImageLoader.Instance.GetImageInfo(this.Name);
        if(imageInfo.IsSvgImage) {
            var svg=imageInfo.CreateSvgImage();
            if(this.Color==SvgImageColor.Default) return svg;
            
            // Without a view box, one is built from the root size, so a 16 by 16 image gets 0, 0,
            // 16, 16.
            var viewBox = svg.Root.ViewBox ?? new SvgViewBox(
                    0d, 0d
                    , svg.Root.Width.Value
                    , svg.Root.Height.Value);
            
            SvgRoot root = SvgRoot.Create(
                        new SvgElementProperties()
                        , null, null
                        , svg.Root.Width, svg.Root.Height
                        , viewBox
            );
            var convertedColor = this.Color.ToHexColor();
            var colorName = this.Color.ToString().ToLowerInvariant();

            var result = SvgImage.Create(root);
            foreach(var element in svg.Root.Elements) {
                // The callback clears each element's styles and writes the tint into the copy's
                // stroke and fill values.
                var copy = element.DeepCopy((element, hashtable) => {
                        element.Styles.Clear();
                        bool hasStyles = false;

                        if(!string.IsNullOrWhiteSpace(element.Stroke)) {
                            hashtable["Stroke"] = convertedColor;    
                            hasStyles = true;
                        }
                        if(!string.IsNullOrWhiteSpace(element.Fill)) {
                            // A fill of "none" stays unfilled, but the element still counts as
                            // styled and gets a style name.
                            if(element.Fill!="none")
                                hashtable["Fill"] = convertedColor;
                            hasStyles = true;
                        }

                        // Paths and text with neither stroke nor fill are filled with the tint.
                        if(!hasStyles && (element is SvgPath || element is SvgText)) {
                            hashtable["Fill"] = convertedColor;
                            hasStyles = true;
                        }
                        
                        if(hasStyles) {
                            hashtable["StyleName"] = colorName;
                        }
                    }
                );
                result.Root.Elements.Add(copy);
            }

            return result;
        }
        return null;
    }
}
