/*
 * Converts text to and from HTML character references. EncodeHtml reads the input one UTF-16 code
 * unit at a time. It replaces the four markup characters and a fixed set of named characters with
 * references such as &lt; or &eacute;, and writes every other code above 127 as a decimal &#N;
 * reference. DecodeHtml scans for runs that start with '&' and end with ';' and turns recognised
 * names and decimal references back into single characters. Everything else it copies through
 * unchanged. The two methods share no state, and each builds its result in a fresh StringBuilder,
 * so they can be called independently and in any order.
 */
using System.IO;

using System.Text;



/// <summary>
/// Has only static members. Because the class is abstract and its constructor is protected, it
/// cannot be instantiated directly, so callers reach EncodeHtml and DecodeHtml through the type
/// name.
/// </summary>
internal abstract class HtmlEntityCodec

{

    /// <summary>
    /// Empty and protected, so the only way to construct the class is as the base of a derived
    /// type. Neither static method uses an instance.
    /// </summary>
    protected HtmlEntityCodec()

    {

    }



    /// <summary>
    /// Returns b with selected characters replaced by references. A null b makes the StringReader
    /// constructor throw ArgumentNullException, and an empty string returns an empty string. The
    /// output is never shorter than the input, because each code unit becomes either itself or a
    /// reference several characters long. For example, "a&lt;b é" becomes "a&amp;lt;b
    /// &amp;eacute;". Since every emitted piece is ASCII, the whole result is plain ASCII text.
    /// </summary>
    public static string EncodeHtml(string b)

    {

        // Collects the result; exactly one append happens per code unit read, in input order.
        var sb = new StringBuilder();

        // A StringReader hands back each UTF-16 code unit as an int, with -1 marking the end,
        // which lets the switch below compare against integer codes directly.
        var sr = new StringReader(b);

        // The loop ends when Read returns -1. A character outside the Basic Multilingual Plane
        // arrives as two surrogate code units. Each unit passes through the switch on its own, and
        // since both are above 127 and unnamed, the character comes out as two consecutive &#N;
        // references.
        for (var current = sr.Read(); current != -1; current = sr.Read())

        {

            // An exact case match picks a named reference. Anything unmatched falls to default,
            // which decides between copying the character and writing a decimal reference. Case
            // values rise in numeric order, so a new named reference belongs at its numeric
            // position; a duplicated case value would not compile.
            switch (current)

            {

                // 34, 38, 60 and 62 are the only codes at or below 127 that are replaced. Every
                // other ASCII character, including the apostrophe (39), is copied as-is by the
                // default branch.
                case (34):

                    sb.Append("&quot;");

                    break;



                // The ampersand must be escaped so that a literal '&' in the input cannot look
                // like the start of a reference when DecodeHtml reads the output back; "a&b"
                // becomes "a&amp;b".
                case (38):

                    sb.Append("&amp;");

                    break;



                case (60):

                    sb.Append("&lt;");

                    break;



                // Both angle brackets are escaped so that neither can be read as tag syntax in the
                // output. The decoder's "&gt;" case restores 62.
                case (62):

                    sb.Append("&gt;");

                    break;



                case (128):

                    sb.Append("&euro;");

                    break;



                // 160 starts an unbroken run of named cases up to 255. Every code from 160 to 255
                // has its own name, so none of them reaches the default branch.
                case (160):

                    sb.Append("&nbsp;");

                    break;



                case (161):

                    sb.Append("&iexcl;");

                    break;



                case (162):

                    sb.Append("&cent;");

                    break;



                case (163):

                    sb.Append("&pound;");

                    break;



                case (164):

                    sb.Append("&curren;");

                    break;



                case (165):

                    sb.Append("&yen;");

                    break;



                case (166):

                    sb.Append("&brvbar;");

                    break;



                case (167):

                    sb.Append("&sect;");

                    break;



                case (168):

                    sb.Append("&uml;");

                    break;



                case (169):

                    sb.Append("&copy;");

                    break;



                case (170):

                    sb.Append("&ordf;");

                    break;



                case (171):

                    sb.Append("&laquo;");

                    break;



                case (172):

                    sb.Append("&not;");

                    break;



                case (173):

                    sb.Append("&shy;");

                    break;



                case (174):

                    sb.Append("&reg;");

                    break;



                case (175):

                    sb.Append("&macr;");

                    break;



                case (176):

                    sb.Append("&deg;");

                    break;



                case (177):

                    sb.Append("&plusmn;");

                    break;



                case (178):

                    sb.Append("&sup2;");

                    break;



                case (179):

                    sb.Append("&sup3;");

                    break;



                case (180):

                    sb.Append("&acute;");

                    break;



                case (181):

                    sb.Append("&micro;");

                    break;



                case (182):

                    sb.Append("&para;");

                    break;



                case (183):

                    sb.Append("&middot;");

                    break;



                case (184):

                    sb.Append("&cedil;");

                    break;



                case (185):

                    sb.Append("&sup1;");

                    break;



                case (186):

                    sb.Append("&ordm;");

                    break;



                case (187):

                    sb.Append("&raquo;");

                    break;



                // 188 to 190 become &frac14;, &frac12; and &frac34;. The digits are part of these
                // names, which is why DecodeHtml matches the whole "&...;" string rather than
                // treating a digit as special.
                case (188):

                    sb.Append("&frac14;");

                    break;



                case (189):

                    sb.Append("&frac12;");

                    break;



                case (190):

                    sb.Append("&frac34;");

                    break;



                case (191):

                    sb.Append("&iquest;");

                    break;



                // 192 to 214 and 216 to 222 are capital letters with marks, and 215 (&times;) sits
                // between them. The case order here follows the numeric code, not any letter
                // grouping.
                case (192):

                    sb.Append("&Agrave;");

                    break;



                case (193):

                    sb.Append("&Aacute;");

                    break;



                case (194):

                    sb.Append("&Acirc;");

                    break;



                case (195):

                    sb.Append("&Atilde;");

                    break;



                case (196):

                    sb.Append("&Auml;");

                    break;



                case (197):

                    sb.Append("&Aring;");

                    break;



                case (198):

                    sb.Append("&AElig;");

                    break;



                case (199):

                    sb.Append("&Ccedil;");

                    break;



                case (200):

                    sb.Append("&Egrave;");

                    break;



                case (201):

                    sb.Append("&Eacute;");

                    break;



                case (202):

                    sb.Append("&Ecirc;");

                    break;



                case (203):

                    sb.Append("&Euml;");

                    break;



                case (204):

                    sb.Append("&Igrave;");

                    break;



                case (205):

                    sb.Append("&Iacute;");

                    break;



                case (206):

                    sb.Append("&Icirc;");

                    break;



                case (207):

                    sb.Append("&Iuml;");

                    break;



                case (208):

                    sb.Append("&ETH;");

                    break;



                case (209):

                    sb.Append("&Ntilde;");

                    break;



                case (210):

                    sb.Append("&Ograve;");

                    break;



                case (211):

                    sb.Append("&Oacute;");

                    break;



                case (212):

                    sb.Append("&Ocirc;");

                    break;



                case (213):

                    sb.Append("&Otilde;");

                    break;



                case (214):

                    sb.Append("&Ouml;");

                    break;



                case (215):

                    sb.Append("&times;");

                    break;



                case (216):

                    sb.Append("&Oslash;");

                    break;



                case (217):

                    sb.Append("&Ugrave;");

                    break;



                case (218):

                    sb.Append("&Uacute;");

                    break;



                case (219):

                    sb.Append("&Ucirc;");

                    break;



                case (220):

                    sb.Append("&Uuml;");

                    break;



                case (221):

                    sb.Append("&Yacute;");

                    break;



                case (222):

                    sb.Append("&THORN;");

                    break;



                // 223 (&szlig;) ends the capital block; the lowercase run that follows starts
                // again at 224.
                case (223):

                    sb.Append("&szlig;");

                    break;



                // 224 to 255 mirror 192 to 223 with lowercase names. Most lowercase codes are
                // their capital's code plus 32: &Agrave; is 192 and &agrave; is 224. Because such
                // names differ only in case, DecodeHtml's string switch has to stay
                // case-sensitive.
                case (224):

                    sb.Append("&agrave;");

                    break;



                case (225):

                    sb.Append("&aacute;");

                    break;



                case (226):

                    sb.Append("&acirc;");

                    break;



                case (227):

                    sb.Append("&atilde;");

                    break;



                case (228):

                    sb.Append("&auml;");

                    break;



                case (229):

                    sb.Append("&aring;");

                    break;



                case (230):

                    sb.Append("&aelig;");

                    break;



                case (231):

                    sb.Append("&ccedil;");

                    break;



                case (232):

                    sb.Append("&egrave;");

                    break;



                case (233):

                    sb.Append("&eacute;");

                    break;



                case (234):

                    sb.Append("&ecirc;");

                    break;



                case (235):

                    sb.Append("&euml;");

                    break;



                case (236):

                    sb.Append("&igrave;");

                    break;



                case (237):

                    sb.Append("&iacute;");

                    break;



                case (238):

                    sb.Append("&icirc;");

                    break;



                case (239):

                    sb.Append("&iuml;");

                    break;



                case (240):

                    sb.Append("&eth;");

                    break;



                case (241):

                    sb.Append("&ntilde;");

                    break;



                case (242):

                    sb.Append("&ograve;");

                    break;



                case (243):

                    sb.Append("&oacute;");

                    break;



                case (244):

                    sb.Append("&ocirc;");

                    break;



                case (245):

                    sb.Append("&otilde;");

                    break;



                case (246):

                    sb.Append("&ouml;");

                    break;



                // 247 (&divide;) mirrors 215 (&times;): it is a symbol inside the lowercase run,
                // 32 above its counterpart.
                case (247):

                    sb.Append("&divide;");

                    break;



                case (248):

                    sb.Append("&oslash;");

                    break;



                case (249):

                    sb.Append("&ugrave;");

                    break;



                case (250):

                    sb.Append("&uacute;");

                    break;



                case (251):

                    sb.Append("&ucirc;");

                    break;



                case (252):

                    sb.Append("&uuml;");

                    break;



                case (253):

                    sb.Append("&yacute;");

                    break;



                case (254):

                    sb.Append("&thorn;");

                    break;



                // 255 closes the contiguous run. 256 is the first code with no case and comes out
                // as "&#256;".
                case (255):

                    sb.Append("&yuml;");

                    break;



                // After 255 the codes jump. In this range only 338, 339, 352, 353, 376 and 402 are
                // named, so, for example, 340 falls to default and becomes &#340;.
                case (338):

                    sb.Append("&OElig;");

                    break;



                case (339):

                    sb.Append("&oelig;");

                    break;



                case (352):

                    sb.Append("&Scaron;");

                    break;



                case (353):

                    sb.Append("&scaron;");

                    break;



                // 376 (&Yuml;) pairs with 255 (&yuml;) by name even though their codes are far
                // apart; the two names differ only in the case of the first letter.
                case (376):

                    sb.Append("&Yuml;");

                    break;



                case (402):

                    sb.Append("&fnof;");

                    break;



                // 710 and 732 are the only named modifier marks. The ASCII ^ and ~ are below 128
                // and are copied unchanged.
                case (710):

                    sb.Append("&circ;");

                    break;



                case (732):

                    sb.Append("&tilde;");

                    break;



                // 913 to 937 are capital Greek letters. 930 has no case, so it takes the default
                // path and becomes &#930;; the capitals resume at 931 (&Sigma;).
                case (913):

                    sb.Append("&Alpha;");

                    break;



                case (914):

                    sb.Append("&Beta;");

                    break;



                case (915):

                    sb.Append("&Gamma;");

                    break;



                case (916):

                    sb.Append("&Delta;");

                    break;



                case (917):

                    sb.Append("&Epsilon;");

                    break;



                case (918):

                    sb.Append("&Zeta;");

                    break;



                case (919):

                    sb.Append("&Eta;");

                    break;



                case (920):

                    sb.Append("&Theta;");

                    break;



                case (921):

                    sb.Append("&Iota;");

                    break;



                case (922):

                    sb.Append("&Kappa;");

                    break;



                case (923):

                    sb.Append("&Lambda;");

                    break;



                case (924):

                    sb.Append("&Mu;");

                    break;



                case (925):

                    sb.Append("&Nu;");

                    break;



                case (926):

                    sb.Append("&Xi;");

                    break;



                case (927):

                    sb.Append("&Omicron;");

                    break;



                case (928):

                    sb.Append("&Pi;");

                    break;



                case (929):

                    sb.Append("&Rho;");

                    break;



                // The case list skips 930 here. A case added for it would belong between 929 and
                // 931.
                case (931):

                    sb.Append("&Sigma;");

                    break;



                case (932):

                    sb.Append("&Tau;");

                    break;



                case (933):

                    sb.Append("&Upsilon;");

                    break;



                case (934):

                    sb.Append("&Phi;");

                    break;



                case (935):

                    sb.Append("&Chi;");

                    break;



                case (936):

                    sb.Append("&Psi;");

                    break;



                case (937):

                    sb.Append("&Omega;");

                    break;



                // 945 to 969 are lowercase Greek letters, each 32 above its capital (913 &Alpha;,
                // 945 &alpha;). Unlike the capitals, this run has no gap, and 962 has a name of
                // its own.
                case (945):

                    sb.Append("&alpha;");

                    break;



                case (946):

                    sb.Append("&beta;");

                    break;



                case (947):

                    sb.Append("&gamma;");

                    break;



                case (948):

                    sb.Append("&delta;");

                    break;



                case (949):

                    sb.Append("&epsilon;");

                    break;



                case (950):

                    sb.Append("&zeta;");

                    break;



                case (951):

                    sb.Append("&eta;");

                    break;



                case (952):

                    sb.Append("&theta;");

                    break;



                case (953):

                    sb.Append("&iota;");

                    break;



                case (954):

                    sb.Append("&kappa;");

                    break;



                case (955):

                    sb.Append("&lambda;");

                    break;



                case (956):

                    sb.Append("&mu;");

                    break;



                case (957):

                    sb.Append("&nu;");

                    break;



                case (958):

                    sb.Append("&xi;");

                    break;



                case (959):

                    sb.Append("&omicron;");

                    break;



                case (960):

                    sb.Append("&pi;");

                    break;



                case (961):

                    sb.Append("&rho;");

                    break;



                // 962 (&sigmaf;) and 963 (&sigma;) are separate codes with separate names. The
                // encoder never chooses between them by the letter's position in a word; it only
                // maps the code it is given.
                case (962):

                    sb.Append("&sigmaf;");

                    break;



                case (963):

                    sb.Append("&sigma;");

                    break;



                case (964):

                    sb.Append("&tau;");

                    break;



                case (965):

                    sb.Append("&upsilon;");

                    break;



                case (966):

                    sb.Append("&phi;");

                    break;



                case (967):

                    sb.Append("&chi;");

                    break;



                case (968):

                    sb.Append("&psi;");

                    break;



                case (969):

                    sb.Append("&omega;");

                    break;



                // 977, 978 and 982 are the last names in the Greek range; 970 to 976 and 979 to
                // 981 go through default.
                case (977):

                    sb.Append("&thetasym;");

                    break;



                case (978):

                    sb.Append("&upsih;");

                    break;



                case (982):

                    sb.Append("&piv;");

                    break;



                // From 8195 upward come spacing, joiner and punctuation characters. 8204 to 8207
                // take no visible space, and naming them keeps them apparent in the encoded text.
                case (8195):

                    sb.Append("&emsp;");

                    break;



                case (8201):

                    sb.Append("&thinsp;");

                    break;



                case (8204):

                    sb.Append("&zwnj;");

                    break;



                case (8205):

                    sb.Append("&zwj;");

                    break;



                case (8206):

                    sb.Append("&lrm;");

                    break;



                case (8207):

                    sb.Append("&rlm;");

                    break;



                // 8211 and 8212 are the dashes, and the curly quotes run from 8216 to 8222. 8219
                // and 8223 have no case and become &#8219; and &#8223;.
                case (8211):

                    sb.Append("&ndash;");

                    break;



                case (8212):

                    sb.Append("&mdash;");

                    break;



                case (8216):

                    sb.Append("&lsquo;");

                    break;



                case (8217):

                    sb.Append("&rsquo;");

                    break;



                case (8218):

                    sb.Append("&sbquo;");

                    break;



                case (8220):

                    sb.Append("&ldquo;");

                    break;



                case (8221):

                    sb.Append("&rdquo;");

                    break;



                case (8222):

                    sb.Append("&bdquo;");

                    break;



                case (8224):

                    sb.Append("&dagger;");

                    break;



                case (8225):

                    sb.Append("&Dagger;");

                    break;



                case (8226):

                    sb.Append("&bull;");

                    break;



                // 8230 (&hellip;) is a single code unit. Three ASCII full stops in the input stay
                // as three full stops and are not merged.
                case (8230):

                    sb.Append("&hellip;");

                    break;



                case (8240):

                    sb.Append("&permil;");

                    break;



                case (8242):

                    sb.Append("&prime;");

                    break;



                case (8243):

                    sb.Append("&Prime;");

                    break;



                case (8249):

                    sb.Append("&lsaquo;");

                    break;



                case (8250):

                    sb.Append("&rsaquo;");

                    break;



                case (8254):

                    sb.Append("&oline;");

                    break;



                case (8260):

                    sb.Append("&frasl;");

                    break;



                // 8465 to 8501 are letterlike symbols, and only five of them are named: 8465,
                // 8472, 8476, 8482 and 8501.
                case (8465):

                    sb.Append("&image;");

                    break;



                case (8472):

                    sb.Append("&weierp;");

                    break;



                case (8476):

                    sb.Append("&real;");

                    break;



                case (8482):

                    sb.Append("&trade;");

                    break;



                case (8501):

                    sb.Append("&alefsym;");

                    break;



                // Arrows: 8592 to 8596 are consecutive, then comes 8629, then the double arrows
                // 8656 to 8660. Codes between these groups are written numerically.
                case (8592):

                    sb.Append("&larr;");

                    break;



                case (8593):

                    sb.Append("&uarr;");

                    break;



                case (8594):

                    sb.Append("&rarr;");

                    break;



                case (8595):

                    sb.Append("&darr;");

                    break;



                case (8596):

                    sb.Append("&harr;");

                    break;



                case (8629):

                    sb.Append("&crarr;");

                    break;



                case (8656):

                    sb.Append("&lArr;");

                    break;



                case (8657):

                    sb.Append("&uArr;");

                    break;



                case (8658):

                    sb.Append("&rArr;");

                    break;



                case (8659):

                    sb.Append("&dArr;");

                    break;



                case (8660):

                    sb.Append("&hArr;");

                    break;



                // 8704 to 8971 are mathematical operators and brackets. The cases skip many codes
                // in between; for example, 8705 has no case and becomes &#8705;.
                case (8704):

                    sb.Append("&forall;");

                    break;



                case (8706):

                    sb.Append("&part;");

                    break;



                case (8707):

                    sb.Append("&exist;");

                    break;



                case (8709):

                    sb.Append("&empty;");

                    break;



                case (8711):

                    sb.Append("&nabla;");

                    break;



                case (8712):

                    sb.Append("&isin;");

                    break;



                case (8713):

                    sb.Append("&notin;");

                    break;



                case (8715):

                    sb.Append("&ni;");

                    break;



                case (8719):

                    sb.Append("&prod;");

                    break;



                case (8721):

                    sb.Append("&sum;");

                    break;



                // 8722 (&minus;) is named, while the ASCII hyphen-minus (45) is copied unchanged
                // by default, so the two stay distinct in the output.
                case (8722):

                    sb.Append("&minus;");

                    break;



                case (8727):

                    sb.Append("&lowast;");

                    break;



                case (8730):

                    sb.Append("&radic;");

                    break;



                case (8733):

                    sb.Append("&prop;");

                    break;



                case (8734):

                    sb.Append("&infin;");

                    break;



                case (8736):

                    sb.Append("&ang;");

                    break;



                case (8743):

                    sb.Append("&and;");

                    break;



                case (8744):

                    sb.Append("&or;");

                    break;



                case (8745):

                    sb.Append("&cap;");

                    break;



                case (8746):

                    sb.Append("&cup;");

                    break;



                case (8747):

                    sb.Append("&int;");

                    break;



                case (8756):

                    sb.Append("&there4;");

                    break;



                case (8764):

                    sb.Append("&sim;");

                    break;



                case (8773):

                    sb.Append("&cong;");

                    break;



                case (8776):

                    sb.Append("&asymp;");

                    break;



                // 8800, 8801, 8804 and 8805 are named. 8802 and 8803 lie between them without
                // names and leave as numeric references.
                case (8800):

                    sb.Append("&ne;");

                    break;



                case (8801):

                    sb.Append("&equiv;");

                    break;



                case (8804):

                    sb.Append("&le;");

                    break;



                case (8805):

                    sb.Append("&ge;");

                    break;



                // 8834 to 8836 are consecutive cases, but 8837 is not named, so the subset group
                // has a hole between &nsub; and &sube;.
                case (8834):

                    sb.Append("&sub;");

                    break;



                case (8835):

                    sb.Append("&sup;");

                    break;



                case (8836):

                    sb.Append("&nsub;");

                    break;



                case (8838):

                    sb.Append("&sube;");

                    break;



                case (8839):

                    sb.Append("&supe;");

                    break;



                case (8853):

                    sb.Append("&oplus;");

                    break;



                case (8855):

                    sb.Append("&otimes;");

                    break;



                case (8869):

                    sb.Append("&perp;");

                    break;



                case (8901):

                    sb.Append("&sdot;");

                    break;



                // The four ceiling and floor brackets, 8968 to 8971, are consecutive cases.
                case (8968):

                    sb.Append("&lceil;");

                    break;



                case (8969):

                    sb.Append("&rceil;");

                    break;



                case (8970):

                    sb.Append("&lfloor;");

                    break;



                case (8971):

                    sb.Append("&rfloor;");

                    break;



                // 9001 and 9002 are named &lang; and &rang;. They are separate from the ASCII <
                // and > (60 and 62), which the cases near the top handle.
                case (9001):

                    sb.Append("&lang;");

                    break;



                case (9002):

                    sb.Append("&rang;");

                    break;



                // 9674 (&loz;) is the only named case between the brackets and the card suits.
                case (9674):

                    sb.Append("&loz;");

                    break;



                // 9824 to 9830 hold the four card suits. 9825, 9826 and 9828 lie between them
                // without names and go through default.
                case (9824):

                    sb.Append("&spades;");

                    break;



                case (9827):

                    sb.Append("&clubs;");

                    break;



                case (9829):

                    sb.Append("&hearts;");

                    break;



                // This is the last named case. Every code above 9830, including every surrogate
                // unit, reaches default and, being above 127, is written numerically.
                case (9830):

                    sb.Append("&diams;");

                    break;



                // Reached by every code with no named case: control characters and ASCII text
                // below 128, and any code above 127 that is not listed.
                default:

                    // The split at 127 keeps plain ASCII readable while forcing every other
                    // character into a reference made of ASCII digits.
                    if (current > (127))

                    {

                        // Writes the decimal value of the code unit: 256 becomes "&#256;" and
                        // 12354 becomes "&#12354;". DecodeHtml's numeric branch parses exactly
                        // this form back.
                        sb.Append("&#" + current + ";");

                    }

                    else

                    {

                        // Codes 0 to 127, other than the four escaped ones, are copied. The cast
                        // back to char loses nothing, because Read returned a single UTF-16 unit.
                        sb.Append((char)current);

                    }



                    break;

            }

        }



        // For input "x>1 ×2" the result is "x&gt;1 &times;2".
        return sb.ToString();

    }



    /// <summary>
    /// Reverses EncodeHtml. Text between references is copied, each "&amp;...;" run is replaced by
    /// its character when recognised, and unrecognised runs are copied verbatim. A null b makes the
    /// StringReader constructor throw ArgumentNullException, and empty input returns an empty
    /// string. Names are matched case-sensitively, so "&amp;AMP;" stays exactly as written.
    /// </summary>
    public static string DecodeHtml(string b)

    {

        // Holds the final output. Both the plain-text branch and the reference branch append to
        // it, in input order.
        var sb = new StringBuilder();

        // One forward reader is shared by every loop below. Each inner loop continues from where
        // the previous one stopped, so no character is read twice or skipped.
        var tr = new StringReader(b);

        // Primed before the loop, so at the top of each outer iteration number always holds the
        // next unconsumed code, or -1.
        var number = tr.Read();

        // Each iteration consumes one run of plain text followed by at most one reference
        // candidate.
        while (number != -1)

        {

            // A fresh buffer for this iteration's plain text, that is, everything before the next
            // '&'.
            var sbe = new StringBuilder();

            // Stops on '&' or at the end of input. The '&' itself stays in number, so the
            // reference branch below starts with it.
            while (number != '&' && number != -1)

            {

                sbe.Append((char)number);

                number = tr.Read();

            }



            // Plain text is flushed before any reference is handled, which keeps the original
            // order; for "a&lt;b" this step appends "a".
            sb.Append(sbe.ToString());

            // False only at the end of input. Then number is -1 and the outer loop ends.
            if (number == '&')

            {

                // The candidate begins with the '&' still held in number, so its index 0 is always
                // '&'.
                var entityBuild = new StringBuilder();

                // Collects up to but not including ';'. There is no length limit, and any
                // character, including whitespace or another '&', is taken in. For "a & b; c" the
                // candidate becomes "& b"; it later goes through the default case and is copied
                // back unchanged.
                while (number != ';' && number != -1)

                {

                    entityBuild.Append((char)number);

                    number = tr.Read();

                }



                // If the input ends before any ';', the else branch below copies the partial text
                // unchanged, so a trailing "& more" survives as written.
                if (number == ';')

                {

                    // This read consumes the ';' and lets the outer loop resume on the character
                    // after the reference. Without it, the ';' would be copied as plain text after
                    // the decoded character.
                    number = tr.Read();

                    // Appending ';' turns the candidate into a full reference such as "&amp;", the
                    // form the switch cases are written in. With '&' at index 0 and ';' last, the
                    // length is at least 2, so index 1 always exists.
                    entityBuild.Append(';');

                    // Index 1 is '#' for a numeric reference. For "&;" index 1 is ';', so the
                    // candidate goes to the named switch, where nothing matches and "&;" is
                    // copied.
                    if (entityBuild[1] == '#')

                    {

                        // Strips "&#" and the trailing ';'; length minus 3 counts the characters
                        // between them. "&#233;" has length 6, so Substring(2, 3) gives "233".
                        // That text must parse as a decimal integer. A form such as "&#xE9;", an
                        // empty "&#;" or other non-numeric text makes int.Parse throw
                        // FormatException, and digits beyond the int range throw
                        // OverflowException.
                        var newChar =

                            int.Parse(

                                entityBuild.ToString()

                                    .Substring(2, entityBuild.Length - 3));

                        // The parsed value is narrowed to one UTF-16 unit; 233 yields 'é'.
                        // Surrogate halves that EncodeHtml wrote as two references are rebuilt one
                        // unit per reference, so the pair reassembles in sequence.
                        sb.Append((char)newChar);

                    }

                    else

                    {
                        // The whole candidate, '&' and ';' included, is the switch key.
                        var partNumber = entityBuild.ToString();

                        switch (partNumber)
                        {
                            case "&quot;":

                                sb.Append('\u0022');
                                break;

                            case "&amp;":

                                sb.Append('\u0026');
                                break;

                            case "&lt;":

                                sb.Append('\u003C');
                                break;

                            case "&gt;":

                                sb.Append('\u003E');
                                break;

                            case "&euro;":

                                sb.Append('\u0080');
                                break;

                            case "&nbsp;":

                                sb.Append('\u00A0');
                                break;

                            case "&iexcl;":

                                sb.Append('\u00A1');
                                break;

                            case "&cent;":

                                sb.Append('\u00A2');
                                break;

                            case "&pound;":

                                sb.Append('\u00A3');
                                break;

                            case "&curren;":

                                sb.Append('\u00A4');
                                break;

                            case "&yen;":

                                sb.Append('\u00A5');
                                break;

                            case "&brvbar;":

                                sb.Append('\u00A6');
                                break;

                            case "&sect;":

                                sb.Append('\u00A7');
                                break;

                            case "&uml;":

                                sb.Append('\u00A8');
                                break;

                            case "&copy;":

                                sb.Append('\u00A9');
                                break;

                            case "&ordf;":

                                sb.Append('\u00AA');
                                break;

                            case "&laquo;":

                                sb.Append('\u00AB');
                                break;

                            case "&not;":

                                sb.Append('\u00AC');
                                break;

                            case "&shy;":

                                sb.Append('\u00AD');
                                break;

                            case "&reg;":

                                sb.Append('\u00AE');
                                break;

                            case "&macr;":

                                sb.Append('\u00AF');
                                break;

                            case "&deg;":

                                sb.Append('\u00B0');
                                break;

                            case "&plusmn;":

                                sb.Append('\u00B1');
                                break;

                            case "&sup2;":

                                sb.Append('\u00B2');
                                break;

                            case "&sup3;":

                                sb.Append('\u00B3');
                                break;

                            case "&acute;":

                                sb.Append('\u00B4');
                                break;

                            case "&micro;":

                                sb.Append('\u00B5');
                                break;

                            case "&para;":

                                sb.Append('\u00B6');
                                break;

                            case "&middot;":

                                sb.Append('\u00B7');
                                break;

                            case "&cedil;":

                                sb.Append('\u00B8');
                                break;

                            case "&sup1;":

                                sb.Append('\u00B9');
                                break;

                            case "&ordm;":

                                sb.Append('\u00BA');
                                break;

                            case "&raquo;":

                                sb.Append('\u00BB');
                                break;

                            case "&frac14;":

                                sb.Append('\u00BC');
                                break;

                            case "&frac12;":

                                sb.Append('\u00BD');
                                break;

                            case "&frac34;":

                                sb.Append('\u00BE');
                                break;

                            case "&iquest;":

                                sb.Append('\u00BF');
                                break;

                            case "&Agrave;":

                                sb.Append('\u00C0');
                                break;

                            case "&Aacute;":

                                sb.Append('\u00C1');
                                break;

                            case "&Acirc;":

                                sb.Append('\u00C2');
                                break;

                            case "&Atilde;":

                                sb.Append('\u00C3');
                                break;

                            case "&Auml;":

                                sb.Append('\u00C4');
                                break;

                            case "&Aring;":

                                sb.Append('\u00C5');
                                break;

                            case "&AElig;":

                                sb.Append('\u00C6');
                                break;

                            case "&Ccedil;":

                                sb.Append('\u00C7');
                                break;

                            case "&Egrave;":

                                sb.Append('\u00C8');
                                break;

                            case "&Eacute;":

                                sb.Append('\u00C9');
                                break;

                            case "&Ecirc;":

                                sb.Append('\u00CA');
                                break;

                            case "&Euml;":

                                sb.Append('\u00CB');
                                break;

                            case "&Igrave;":

                                sb.Append('\u00CC');
                                break;

                            case "&Iacute;":

                                sb.Append('\u00CD');
                                break;

                            case "&Icirc;":

                                sb.Append('\u00CE');
                                break;

                            case "&Iuml;":

                                sb.Append('\u00CF');
                                break;

                            case "&ETH;":

                                sb.Append('\u00D0');
                                break;

                            case "&Ntilde;":

                                sb.Append('\u00D1');
                                break;

                            case "&Ograve;":

                                sb.Append('\u00D2');
                                break;

                            case "&Oacute;":

                                sb.Append('\u00D3');
                                break;

                            case "&Ocirc;":

                                sb.Append('\u00D4');
                                break;

                            case "&Otilde;":

                                sb.Append('\u00D5');
                                break;

                            case "&Ouml;":

                                sb.Append('\u00D6');
                                break;

                            case "&times;":

                                sb.Append('\u00D7');
                                break;

                            case "&Oslash;":

                                sb.Append('\u00D8');
                                break;

                            case "&Ugrave;":

                                sb.Append('\u00D9');
                                break;

                            case "&Uacute;":

                                sb.Append('\u00DA');
                                break;

                            case "&Ucirc;":

                                sb.Append('\u00DB');
                                break;

                            case "&Uuml;":

                                sb.Append('\u00DC');
                                break;

                            case "&Yacute;":

                                sb.Append('\u00DD');
                                break;

                            case "&THORN;":

                                sb.Append('\u00DE');
                                break;

                            case "&szlig;":

                                sb.Append('\u00DF');
                                break;

                            case "&agrave;":

                                sb.Append('\u00E0');
                                break;

                            case "&aacute;":

                                sb.Append('\u00E1');
                                break;

                            case "&acirc;":

                                sb.Append('\u00E2');
                                break;

                            case "&atilde;":

                                sb.Append('\u00E3');
                                break;

                            case "&auml;":

                                sb.Append('\u00E4');
                                break;

                            case "&aring;":

                                sb.Append('\u00E5');
                                break;

                            case "&aelig;":

                                sb.Append('\u00E6');
                                break;

                            case "&ccedil;":

                                sb.Append('\u00E7');
                                break;

                            case "&egrave;":

                                sb.Append('\u00E8');
                                break;

                            case "&eacute;":

                                sb.Append('\u00E9');
                                break;

                            case "&ecirc;":

                                sb.Append('\u00EA');
                                break;

                            case "&euml;":

                                sb.Append('\u00EB');
                                break;

                            case "&igrave;":

                                sb.Append('\u00EC');
                                break;

                            case "&iacute;":

                                sb.Append('\u00ED');
                                break;

                            case "&icirc;":

                                sb.Append('\u00EE');
                                break;

                            case "&iuml;":

                                sb.Append('\u00EF');
                                break;

                            case "&eth;":

                                sb.Append('\u00F0');
                                break;

                            case "&ntilde;":

                                sb.Append('\u00F1');
                                break;

                            case "&ograve;":

                                sb.Append('\u00F2');
                                break;

                            case "&oacute;":

                                sb.Append('\u00F3');
                                break;

                            case "&ocirc;":

                                sb.Append('\u00F4');
                                break;

                            case "&otilde;":

                                sb.Append('\u00F5');
                                break;

                            case "&ouml;":

                                sb.Append('\u00F6');
                                break;

                            case "&divide;":

                                sb.Append('\u00F7');
                                break;

                            case "&oslash;":

                                sb.Append('\u00F8');
                                break;

                            case "&ugrave;":

                                sb.Append('\u00F9');
                                break;

                            case "&uacute;":

                                sb.Append('\u00FA');
                                break;

                            case "&ucirc;":

                                sb.Append('\u00FB');
                                break;

                            case "&uuml;":

                                sb.Append('\u00FC');
                                break;

                            case "&yacute;":

                                sb.Append('\u00FD');
                                break;

                            case "&thorn;":

                                sb.Append('\u00FE');
                                break;

                            case "&yuml;":

                                sb.Append('\u00FF');
                                break;

                            case "&OElig;":

                                sb.Append('\u0152');
                                break;

                            case "&oelig;":

                                sb.Append('\u0153');
                                break;

                            case "&Scaron;":

                                sb.Append('\u0160');
                                break;

                            case "&scaron;":

                                sb.Append('\u0161');
                                break;

                            case "&Yuml;":

                                sb.Append('\u0178');
                                break;

                            case "&fnof;":

                                sb.Append('\u0192');
                                break;

                            case "&circ;":

                                sb.Append('\u02C6');
                                break;

                            case "&tilde;":

                                sb.Append('\u02DC');
                                break;

                            case "&Alpha;":

                                sb.Append('\u0391');
                                break;

                            case "&Beta;":

                                sb.Append('\u0392');
                                break;

                            case "&Gamma;":

                                sb.Append('\u0393');
                                break;

                            case "&Delta;":

                                sb.Append('\u0394');
                                break;

                            case "&Epsilon;":

                                sb.Append('\u0395');
                                break;

                            case "&Zeta;":

                                sb.Append('\u0396');
                                break;

                            case "&Eta;":

                                sb.Append('\u0397');
                                break;

                            case "&Theta;":

                                sb.Append('\u0398');
                                break;

                            case "&Iota;":

                                sb.Append('\u0399');
                                break;

                            case "&Kappa;":

                                sb.Append('\u039A');
                                break;

                            case "&Lambda;":

                                sb.Append('\u039B');
                                break;

                            case "&Mu;":

                                sb.Append('\u039C');
                                break;

                            case "&Nu;":

                                sb.Append('\u039D');
                                break;

                            case "&Xi;":

                                sb.Append('\u039E');
                                break;

                            case "&Omicron;":

                                sb.Append('\u039F');
                                break;

                            case "&Pi;":

                                sb.Append('\u03A0');
                                break;

                            case "&Rho;":

                                sb.Append('\u03A1');
                                break;

                            case "&Sigma;":

                                sb.Append('\u03A3');
                                break;

                            case "&Tau;":

                                sb.Append('\u03A4');
                                break;

                            case "&Upsilon;":

                                sb.Append('\u03A5');
                                break;

                            case "&Phi;":

                                sb.Append('\u03A6');
                                break;

                            case "&Chi;":

                                sb.Append('\u03A7');
                                break;

                            case "&Psi;":

                                sb.Append('\u03A8');
                                break;

                            case "&Omega;":

                                sb.Append('\u03A9');
                                break;

                            case "&alpha;":

                                sb.Append('\u03B1');
                                break;

                            case "&beta;":

                                sb.Append('\u03B2');
                                break;

                            case "&gamma;":

                                sb.Append('\u03B3');
                                break;

                            case "&delta;":

                                sb.Append('\u03B4');
                                break;

                            case "&epsilon;":

                                sb.Append('\u03B5');
                                break;

                            case "&zeta;":

                                sb.Append('\u03B6');
                                break;

                            case "&eta;":

                                sb.Append('\u03B7');
                                break;

                            case "&theta;":

                                sb.Append('\u03B8');
                                break;

                            case "&iota;":

                                sb.Append('\u03B9');
                                break;

                            case "&kappa;":

                                sb.Append('\u03BA');
                                break;

                            case "&lambda;":

                                sb.Append('\u03BB');
                                break;

                            case "&mu;":

                                sb.Append('\u03BC');
                                break;

                            case "&nu;":

                                sb.Append('\u03BD');
                                break;

                            case "&xi;":

                                sb.Append('\u03BE');
                                break;

                            case "&omicron;":

                                sb.Append('\u03BF');
                                break;

                            case "&pi;":

                                sb.Append('\u03C0');
                                break;

                            case "&rho;":

                                sb.Append('\u03C1');
                                break;

                            case "&sigmaf;":

                                sb.Append('\u03C2');
                                break;

                            case "&sigma;":

                                sb.Append('\u03C3');
                                break;

                            case "&tau;":

                                sb.Append('\u03C4');
                                break;

                            case "&upsilon;":

                                sb.Append('\u03C5');
                                break;

                            case "&phi;":

                                sb.Append('\u03C6');
                                break;

                            case "&chi;":

                                sb.Append('\u03C7');
                                break;

                            case "&psi;":

                                sb.Append('\u03C8');
                                break;

                            case "&omega;":

                                sb.Append('\u03C9');
                                break;

                            case "&thetasym;":

                                sb.Append('\u03D1');
                                break;

                            case "&upsih;":

                                sb.Append('\u03D2');
                                break;

                            case "&piv;":

                                sb.Append('\u03D6');
                                break;

                            case "&emsp;":

                                sb.Append('\u2003');
                                break;

                            case "&thinsp;":

                                sb.Append('\u2009');
                                break;

                            case "&zwnj;":

                                sb.Append('\u200C');
                                break;

                            case "&zwj;":

                                sb.Append('\u200D');
                                break;

                            case "&lrm;":

                                sb.Append('\u200E');
                                break;

                            case "&rlm;":

                                sb.Append('\u200F');
                                break;

                            case "&ndash;":

                                sb.Append('\u2013');
                                break;

                            case "&mdash;":

                                sb.Append('\u2014');
                                break;

                            case "&lsquo;":

                                sb.Append('\u2018');
                                break;

                            case "&rsquo;":

                                sb.Append('\u2019');
                                break;

                            case "&sbquo;":

                                sb.Append('\u201A');
                                break;

                            case "&ldquo;":

                                sb.Append('\u201C');
                                break;

                            case "&rdquo;":

                                sb.Append('\u201D');
                                break;

                            case "&bdquo;":

                                sb.Append('\u201E');
                                break;

                            case "&dagger;":

                                sb.Append('\u2020');
                                break;

                            case "&Dagger;":

                                sb.Append('\u2021');
                                break;

                            case "&bull;":

                                sb.Append('\u2022');
                                break;

                            case "&hellip;":

                                sb.Append('\u2026');
                                break;

                            case "&permil;":

                                sb.Append('\u2030');
                                break;

                            case "&prime;":

                                sb.Append('\u2032');
                                break;

                            case "&Prime;":

                                sb.Append('\u2033');
                                break;

                            case "&lsaquo;":

                                sb.Append('\u2039');
                                break;

                            case "&rsaquo;":

                                sb.Append('\u203A');
                                break;

                            case "&oline;":

                                sb.Append('\u203E');
                                break;

                            case "&frasl;":

                                sb.Append('\u2044');
                                break;

                            case "&image;":

                                sb.Append('\u2111');
                                break;

                            case "&weierp;":

                                sb.Append('\u2118');
                                break;

                            case "&real;":

                                sb.Append('\u211C');
                                break;

                            case "&trade;":

                                sb.Append('\u2122');
                                break;

                            case "&alefsym;":

                                sb.Append('\u2135');
                                break;

                            case "&larr;":

                                sb.Append('\u2190');
                                break;

                            case "&uarr;":

                                sb.Append('\u2191');
                                break;

                            case "&rarr;":

                                sb.Append('\u2192');
                                break;

                            case "&darr;":

                                sb.Append('\u2193');
                                break;

                            case "&harr;":

                                sb.Append('\u2194');
                                break;

                            case "&crarr;":

                                sb.Append('\u21B5');
                                break;

                            case "&lArr;":

                                sb.Append('\u21D0');
                                break;

                            case "&uArr;":

                                sb.Append('\u21D1');
                                break;

                            case "&rArr;":

                                sb.Append('\u21D2');
                                break;

                            case "&dArr;":

                                sb.Append('\u21D3');
                                break;

                            case "&hArr;":

                                sb.Append('\u21D4');
                                break;

                            case "&forall;":

                                sb.Append('\u2200');
                                break;

                            case "&part;":

                                sb.Append('\u2202');
                                break;

                            case "&exist;":

                                sb.Append('\u2203');
                                break;

                            case "&empty;":

                                sb.Append('\u2205');
                                break;

                            case "&nabla;":

                                sb.Append('\u2207');
                                break;

                            case "&isin;":

                                sb.Append('\u2208');
                                break;

                            case "&notin;":

                                sb.Append('\u2209');
                                break;

                            case "&ni;":

                                sb.Append('\u220B');
                                break;

                            case "&prod;":

                                sb.Append('\u220F');
                                break;

                            case "&sum;":

                                sb.Append('\u2211');
                                break;

                            case "&minus;":

                                sb.Append('\u2212');
                                break;

                            case "&lowast;":

                                sb.Append('\u2217');
                                break;

                            case "&radic;":

                                sb.Append('\u221A');
                                break;

                            case "&prop;":

                                sb.Append('\u221D');
                                break;

                            case "&infin;":

                                sb.Append('\u221E');
                                break;

                            case "&ang;":

                                sb.Append('\u2220');
                                break;

                            case "&and;":

                                sb.Append('\u2227');
                                break;

                            case "&or;":

                                sb.Append('\u2228');
                                break;

                            case "&cap;":

                                sb.Append('\u2229');
                                break;

                            case "&cup;":

                                sb.Append('\u222A');
                                break;

                            case "&int;":

                                sb.Append('\u222B');
                                break;

                            case "&there4;":

                                sb.Append('\u2234');
                                break;

                            case "&sim;":

                                sb.Append('\u223C');
                                break;

                            case "&cong;":

                                sb.Append('\u2245');
                                break;

                            case "&asymp;":

                                sb.Append('\u2248');
                                break;

                            case "&ne;":

                                sb.Append('\u2260');
                                break;

                            case "&equiv;":

                                sb.Append('\u2261');
                                break;

                            case "&le;":

                                sb.Append('\u2264');
                                break;

                            case "&ge;":

                                sb.Append('\u2265');
                                break;

                            case "&sub;":

                                sb.Append('\u2282');
                                break;

                            case "&sup;":

                                sb.Append('\u2283');
                                break;

                            case "&nsub;":

                                sb.Append('\u2284');
                                break;

                            case "&sube;":

                                sb.Append('\u2286');
                                break;

                            case "&supe;":

                                sb.Append('\u2287');
                                break;

                            case "&oplus;":

                                sb.Append('\u2295');
                                break;

                            case "&otimes;":

                                sb.Append('\u2297');
                                break;

                            case "&perp;":

                                sb.Append('\u22A5');
                                break;

                            case "&sdot;":

                                sb.Append('\u22C5');
                                break;

                            case "&lceil;":

                                sb.Append('\u2308');
                                break;

                            case "&rceil;":

                                sb.Append('\u2309');
                                break;

                            case "&lfloor;":

                                sb.Append('\u230A');
                                break;

                            case "&rfloor;":

                                sb.Append('\u230B');
                                break;

                            case "&lang;":

                                sb.Append('\u2329');
                                break;

                            case "&rang;":

                                sb.Append('\u232A');
                                break;

                            case "&loz;":

                                sb.Append('\u25CA');
                                break;

                            case "&spades;":

                                sb.Append('\u2660');
                                break;

                            case "&clubs;":

                                sb.Append('\u2663');
                                break;

                            case "&hearts;":

                                sb.Append('\u2665');
                                break;

                            case "&diams;":

                                sb.Append('\u2666');
                                break;

                            // Any well-formed but unknown name, such as "&apos;" or "&AMP;", is
                            // written back verbatim, so unrecognised named references are kept
                            // rather than dropped.
                            default:

                                sb.Append(entityBuild.ToString());

                                break;
                        }
                    }
                }
                else
                {
                    // Reached only when the input ended before a ';'. The candidate holds
                    // everything from '&' to the end and is appended unchanged; number is now -1,
                    // so the outer loop stops.
                    sb.Append(entityBuild.ToString());
                }
            }
        }

        // Example: "x &lt; 5 &amp;&#233; &foo;" yields "x < 5 &é &foo;". Here "&lt;" and "&amp;"
        // match names, "&#233;" goes through the numeric branch, and "&foo;" is copied by default.
        return sb.ToString();
    }
}
