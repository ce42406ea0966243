/*
 * Holds twelve encoded image strings, Angle01 through Angle12, as public static read-only fields
 * of one class, for code that draws the anticlockwise arc indicators. Nothing here converts,
 * selects or validates the strings: a caller reads a field by name and does its own decoding. The
 * class keeps no per-instance state, so the fields can be read without creating an object. The
 * only ordering is that the runtime initializes the statics before their first use.
 */
namespace TachoGraphApp.GraphUserControls
{
    /// <summary>
    /// The class is not static, but all of its data is, so every instance would see the same twelve
    /// strings. An instance therefore reaches nothing that the type name alone does not. Its field
    /// names match those in RadialArcClockwiseIndicators one for one, so switching direction means
    /// changing only the class name in a reference.
    /// </summary>
    public class RadialArcAntiClockwiseIndicators
    {
        /// <summary>
        /// Empty public constructor: it sets nothing because every field is static and already set
        /// by its initializer before any instance exists.
        /// </summary>
        public RadialArcAntiClockwiseIndicators()
        {
        }

        /*  ALL IMAGES ARE SAVED WITH THE NAME FIRST ANGLE TO SECOND ANGLE 
         * (SAME AS FIRST RADIALARC USER CONTROL). IN APP CODE THE NAME OF 
         * THE IMAGES ARE CALLED BASED ON THE BASE SECOND RADIALARC'S FIRST ANGLE. 
         * SO Angle01 NAME IS LASTED AS SAME AS THIS ONE BUT ON SECOND RADIALARC 
         * I HAVE TO CALL IMAGE Angle04 BECAUSE THE FIRST ANGLE IS THE 
         * SUM OF THE FIRST AND SECOND ANGLE OF THE FIRST RADIALARC 
         * (Angle02 + CentralAngle + Angle02). So the images for the second radialarc
         * are saved with same name of the first image wich is corresponding by 
         * the sum of the angles of the first radialarc.
         */

        public static readonly string Angle01 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAAL9JREFUSInt1OEJwjAQhuHvwAE6QkdwBEdwg3YER3ADR2g3cIV2g2ygG+gGrz9sIYRUgjQRoR8E7sfBcxdIpC1/H6AtggAUQbJCPpINCpG1IAsRSV2kb5DkJN0ljWbmvhZjm3zIA7gCDVDlQmJoB9Q5kTAXljYE+hUhgBuwL4XB0o+SG9vNhZm1vJ9ME5lj9Gon6TnVQ6S3ns5RUgfUZnZO2ix6BQkBKuAEHJYa+jWg1Gn6IpCPZYdmrAi05ed5AXJyZJh8StTvAAAAAElFTkSuQmCC";
        /// <summary>
        /// Every field is static readonly. Its initializer runs once as part of type
        /// initialization, and assigning to it anywhere else, including the instance constructor
        /// above, fails to compile, so callers cannot swap in another image at run time.
        /// </summary>
        public static readonly string Angle02 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQFJREFUWIXtld1tgzAURj9XGaAblBHYoIyQbpARMgobJBuEEegEpROUDdINTh9sVAvlB4xDH3rPiyVsc4+uLh+SYRiGYfwDgC1QrFHraeK5StLhkSIDbsohoJf0IunNOddc2K8kvUoqJRVhjWkl9ZI6Se/OuS7ZGCj45St6vgNOpNGH+/PHIFyM+QDOCRJNssRI6JjYhYF6scRI6DtRpM0qEmTKRJl9as3Nnf1q5vs+Je0WfUW3CG2fSg08P0QkEppCh8+hLFxN6hlFGudcm8nnOviBrkMHbnFmpf9cLFfgQ+2IT9kxp1WFLgiWwB6fvkNOZZujxQAVsP1rD8MwjBz8AA9gR5awfW0gAAAAAElFTkSuQmCC";
        /// <summary>
        /// The initializers do not reference one another, so their textual order, which sets the
        /// order they run in, has no effect on the stored values.
        /// </summary>
        public static readonly string Angle03 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQFJREFUWIXtlt0RwUAURr9VgRKiAyqQDtCBDpQQJVABJSghHaCC6IAOjofEDBGyiewyY8/jzs7cM9+9+yMFAoFA4AHjowgwlDSWNJC0MsacfNQtS0RAAmTk7ID+t0Q2PLL1LlLILHkm/YZIBOwrZC7e2wQMgXOFDMD0l2TctOpV5DUyALEroRRYlNaiGhl3gwysiiIZEAN9qgf4nrlLobhU7F0yAO5v4RoBf+ncCe0sZT5Op2e5z3ZIl21FbnQtNAGitjKNIH8GbElw/WQA24bDnbVJy7Zlkl3bjpLWkmaSRk4/YuS3c5lLkdy8q9lp9IUtjvVBeVqpMebQhUQgEPhrrryaTbxYraCSAAAAAElFTkSuQmCC";
        public static readonly string Angle04 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAALpJREFUSIm91d0RgjAQBOAdG5ASUkJKsAMpwVIowRIsxU5sgQ7WB5gxo8L9hn1jCPfNkSMACSF5kdacEpA7gBqtIyE3LhmOQJ49kcpPpl7IQPLVQKPmOc8wTABKcz07auyHZOFvxNEG7B2590MNrSN87Q4BGAG4vxcr9C/pe6QqGIJIVgDnjduq16ntaK8b1YGqhYq8JAfK/w00p3IkjyMwHRLEbIgT8yFGLIYosRxEwHKRDawP8oWZkTclIrwIc5g7mQAAAABJRU5ErkJggg==";
        public static readonly string Angle05 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAARpJREFUWIXtltsRgjAQAC9WYAdSgiVQgiVQgiXYgXZgC3QgViAdaAdqBesHqHFEEr1A/MjOMDA8kp27cDmRRCIiQB56zIny+yKIRQiAKUDocTURykXCp00jNG/PixAiaoCKhmNsFxERAU48iR8lXokfJd5Z/pvQGchiCl06pA4xhaoOIYBVLKHNByH4UCyBqWtcTWGse55t7cmBDNjJkEW0naSPFc1+t7buDbvoeS2OXZyt676IPtC2H6Xjub1mKuVcbjzSZjPO9gLUnkLOP0xEmTKgEJGZx6t7Y8xFM5dLJAd2X6RruGIJLL8QuePdVZofpTJpWtj70Ze2qzHGa/0EA5i3kSt533RdpWEUwZymUtfE7pMSicS/cwP2USC2RT+QDwAAAABJRU5ErkJggg==";
        /// <summary>
        /// Selection is by member name at compile time. There is no table, index or lookup by
        /// angle, so code that must choose by a computed angle has to map that number to a field
        /// itself. A new angle means a new field plus matching changes in callers.
        /// </summary>
        public static readonly string Angle06 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQNJREFUWIXtlsERgjAQRT+OBVCCJVgCJdCBlkAHUoIlaAd2IB1oB2oF2MHzYBijYkCHBA95MxwYEvJYdpOVIpFI5B0gD7XWpOe4LKRUJ0AO1MB8bBdJEpBypwaysX0kScCOB6uxfZrfZnPoGy2g9CV15p29SwzIzLjh8w9YtgjZEVu0zKnM82JwIbPA0SEFcGrEXj5g50to3iFki9XWfe1FyEgVPaVe6SyCvjv1E0mSrCVtf5jqdw8DNl9G6OBV6Eep9N+kwhzSuPcom3UooZTnMv/EyfWe6YBOpSRXflwkVebyCzBricSVe4dQELqP4nFeVUDJmD2TyZ2cEOUciUQiAbgBvzFxi1qgiD8AAAAASUVORK5CYII=";
        public static readonly string Angle07 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAALtJREFUSInt0cENgkAQRuF/jAXQgZSwJVgKdmApWoGUQAnYASXYgXbwPLAHJAuBwHCRl2xClsM3mZX2/iKg3AoCeGwF+WP8lsaAM3AFspWgJHY0sxoIkt5AI6mS9IqnWyYpxO88nqEKQGZ2SU1VJCZb2uAa3TBLYCGu7zSymrmVh/6NmTVq3+K+IvQc/QvkQAl8FqyumDwOkNG+XzUTnY4MwCHCN6B2QQZgfyQB+SA9yA/pQL5IhPyRPfe+sgfkHsq5U5IAAAAASUVORK5CYII=";
        /// <summary>
        /// The values are plain text held in code and the class never checks that they are well
        /// formed, so a damaged string only shows up where a caller tries to decode it into an
        /// image.
        /// </summary>
        public static readonly string Angle08 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQxJREFUWIXtlttNAzEQAMeIf44OQgfXAUcFSQnpADpIOoAOoAOgg1BBroOECkgHw0d8UiLgHsmFA8kj+ce2vGNrd2VIJBKJf46aqaX6qI7VbGgn1Ln7LNWZej2k1NqfeVZv1fw3hYoaoV3Wdeec9ehUApsW+xZ1i70IqXfACmiT0LVCx4pkMT+6MDqVzET96ChTmz+HimTqfUeRioe+Zabq6kAZ1UmfIssjRCoak/78m+AFcAHkQBFHV16BJ2AKjOPcWwihsS18EWLbTwrgCrhsKfDOtpwXwEsVWC13hFqVe2jaEJ85B0ZxVGyifFl3c3UOzICbEMLpelBbjL+BoT328FTNMJFIJBKJP8gnLBriEGRpfeAAAAAASUVORK5CYII=";
        public static readonly string Angle09 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAPtJREFUWIXtlt0NgjAURr8YB+gIugEbyAY6gqOwgWygI7CBbgAbyAa6gfEBjH8grVjQpOcN0vSefLm3rRQIBP4UwABLYDamRAxsgJwbicse054CkaSFpFjSqmVZ3KeGjcQa2AIn7DG2+08+cDpImkuyLiLfKUkSsAJKy4RS70J3YoWFUD6UzMyhj6zG/5MeusdlpL1Pm0s6ADvfQrsOgQJIgHP9ffQpY3h/Dp2pz546yaz+H/kSSjpkXgpTXSvf76OOdBplvPImnVFkol+SMTw+K65kOFye3xR6HvMSaHtyDCpTAuuxRAywpzrk0sH7pEEoHqU/AoFAIHDjAs99Xv3FloLQAAAAAElFTkSuQmCC";
        public static readonly string Angle10 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAALlJREFUSInV1GERgzAMhuFmCpAwKUiYBCRgZQ4mYRKQgAQkgIJ3f9hdx1GWpC27ff/5HpLLNQRjgAfQWb/zIO/UwTZIHSyBlMW+IGUwJZKHGREf5kRsWCbimyzCh4PSQdNxccmfGf8Smn4NLSJyyupUh2CBUn/91EKqAO3OWc+WjpzVlZ0mhOREV0uHd6K7iBydvC9AF00yAY21QztRvKabiJgOQR1gzHqVlUhTHVmhHuirIivUluh5AbFA6C8pK1L+AAAAAElFTkSuQmCC";
        public static readonly string Angle11 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAStJREFUWIXtl91Nw0AQBr9FFBA6SAnpAKgAl+AOaCFUAB0AFUAJpgLoIKEDU8HwYEeJLNvcrx0Jj3Qvp9VptLt3q5MWFhbOCKAA1nN7SJKAFUd2wDNwB6zmEioY5hN4BK6nFHoaEeryBtyHlPfCI7bwiL2VdGVme08fN4C1R3ZesvcVUDrK+GSxF9eS3TjGbUJFvABqxwztppDZePQPQFSWXEp2Wq4PSQ9/xEf30ShA1Zas7OwNUeUW2tK5xjTPwGBfZRUaER17Cqa5bT1S7wNCwX3kMzr6KCV99+wHZyhKyMxqNVLJiM2QzKyS9JrARVICoZatpJ9EZ6WBZsofcJ19WYVOR8w8174LsAfqmDMuU8m0VJKifiWphb7aFUwOoaiSJYVz+UQu/Gt+AfZ5860X+agUAAAAAElFTkSuQmCC";
        /// <summary>
        /// Angle12 is the last field, so the set covers exactly twelve names; a reference to a
        /// thirteenth name such as Angle13 would not compile.
        /// </summary>
        public static readonly string Angle12 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAOxJREFUWIXt1lERgkAUQFHHBEQgAhFsIA0kgg2ggTSQBtJEGkgDbXD9YBnBEdhF3jI6736Cg8cF37LZaJqm/XBACByAC3BcAxAAe+AE3Hj1AAJfiB2QAleGS3xA4hFAt2rJ792OnKstr1EuAbHKPBs2pb5ApSUI4OwDlDiA5FE0c8Y1cVQ9A5VLgooZIIBYCvQ+j2JL5B2J6U2zXbQVneOhBawYu/Y3qIqB/crAcoZnVigByoFs4jMBkH2ALb9KLr/SwLoDVeZZco1mqLarJf82YBMQGZS/DXiqFrW2o5e5fdHajl4if39N0/6hJ7U4tK/JmLxzAAAAAElFTkSuQmCC";
    }
}
