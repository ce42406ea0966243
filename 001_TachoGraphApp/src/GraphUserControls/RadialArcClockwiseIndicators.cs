/*
 * Provides twelve encoded image strings for the clockwise arc indicators, exposed as public static
 * read-only fields named Angle01 to Angle12. The member names are the same as in
 * RadialArcAntiClockwiseIndicators, but each class carries its own string values. A caller chooses
 * the direction by which class it names and the angle by which field it reads. This code only
 * stores the text; decoding it into an image, and deciding which angle applies, happen in callers.
 */
namespace TachoGraphApp.GraphUserControls
{
    /// <summary>
    /// Has a public constructor yet carries no instance data. Each field is reached through the
    /// type, for example RadialArcClockwiseIndicators.Angle05, and an instance would add nothing to
    /// that.
    /// </summary>
    public class RadialArcClockwiseIndicators
    {
        /// <summary>
        /// Does no work: the fields it could touch are static read-only and already set by their
        /// initializers, and an instance constructor is not allowed to assign them.
        /// </summary>
        public RadialArcClockwiseIndicators()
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

        public static readonly string Angle01 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAAMNJREFUSInt0t0NgjAUhuGv0QEYgRHYAC7dQjbQTXQDcAJHUDdxA+MErzc1/LQqKO2NvAnhpjlPelJp7i8CylgQUTCawmJ0C4fh5mDLLwdnknJJqaTMc6QCZIypxw5OgDVwBG6eG7xq2BqBFKhGDh+O2RvsfhjuYAsPkkk6SVqN2u/77n2knPAWz+qoiLHIXtJG0kXSWdLVfv0K+0/Ufda55+zBGNM8BKAAtkAycN9OH9c1VVGQHhQOaUFhEQuFR+aC9wB5UBCS7BfCXQAAAABJRU5ErkJggg==";
        /// <summary>
        /// Static readonly fixes each reference once type initialization is done. Because strings
        /// are immutable, no caller can alter the stored text either, so every reader gets the same
        /// value.
        /// </summary>
        public static readonly string Angle02 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQBJREFUWIXtldFtwjAQhn9XDJARMgIb1CMwAiMwQpigHYERGCGdgGwAG0An+HiwqVxE3MQQ6MN90ikPdk6f7LuzZBiGYRjGnwCrVzv8AHgC9ZD9s0yiStK7pLkkL6mOceEkqUviyzl3uJGqiV8vaTNE6lrEAxvK2AMfl9MAlsnaeJkeuU/gUCC3A46p7N1CV3KLQrGU+UOlotgKOBUKTdNtQA10BULbSYQSsWak0HFSoSjlGVdbPpfv7V4h51yrMKvWA3/JCj0MoOJ3m/exy+XpndQFNJKqzPq3pDbGtBC67hYtofCfc02JUBsFOsJkXxDewucTa2fJwNfcMAzjv3MG4PhOu2tHofcAAAAASUVORK5CYII=";
        public static readonly string Angle03 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQhJREFUWIXtluGtgjAURr++BWQER2AEN9ANZAPfCGygG+gGjoBO4Nvg6QS6wfFHMakRS8XU+qMnISFA6Ml3KfdKmUwmk7nD+G4CM0kTSY2kvTHm8hErH8AMuGDZAtPUTgJKRwrgH5inlprwyAEoU0rVHVIAi5RSf0+k1qmEukqXXGo3RAooYgn5UnqQAsZAg/2vxQE49khVQAEsnWtxEmqFqh4hgLNzvosm40j1peRSh7zz502noEVa4ickBacU3JTfSgioJI0CHo2bDnbbNy98P78xZZ71Mx/BDdg7oHmkStnB7Xb4ynYyxoyHrDOYtoQ13Y1381GZDrkCO2WusDuwSiqUyWS+nSttHE2uGfiOQQAAAABJRU5ErkJggg==";
        public static readonly string Angle04 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAAL9JREFUSInNlsERwiAQRf9YASWkhHRgOtASLMESUko6sBVLSCfPgwcdA2EXCOM7cWD2DSzwkTIAU26OhZNhzgjcW8h2AQJvbj1kzy4yYObDWFLD0iNJWr/GDyD0EA2SZq/IBDCxZfDUsK4ohmtVNaKLp1dWUaxgkHRtLUod6eaiFOfWotQJC9YLXCuS0ttaJNrjv0QbgCXyCnixvfKVMl+UFMrK8sopqwtFo6xN8mZkbeM9ITvmD/EjO/yjspRIXpfErlgT8CjZAAAAAElFTkSuQmCC";
        /// <summary>
        /// Fields are chosen by name, not by a number. Code that works out an angle at run time
        /// needs its own mapping from that angle to one of these twelve members, and nothing here
        /// reports an angle that has no matching field.
        /// </summary>
        public static readonly string Angle05 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAATlJREFUWIXtltFtgzAURa+r/pdu0A3CCGxQNmg3SDZIRugIGSHdgG6QTlA2SDc4+cCoCBEw9kOtVM5X5FjXR++ZB9LKyh8CKIAsJePOSsaTSSpSAqyFckllSsC9kUhLIenBODMOIOOH6Htk2bJuq/LYEEuhXef3U2yIiRDwKmnTWfo9IX9f9qk5LRYVOiihIn2ShIBS0nbgr++U3Cj8Y35hmKRpPXnwjfXqhkzSHAoROgPb3tpuRGbZdgFHf9BX+zYfaRXAcWmhsnfgmAw0MykaFyCUSbrMyHx0zkW3bfKx9+GfgXnvKTJBQp4qcF/y/QkVOgXuewHMpvYoExe5z54lZ5EXOs2UOsdUa84nbCXpeWLPh99XOedC710cQD5QhRp4o5lVJi2anEM9qVq+AmqqUFtIrKys/GuuqB+P6SSnQCUAAAAASUVORK5CYII=";
        public static readonly string Angle06 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQRJREFUWIXtll8VgjAUhzcTLAIRiEAEIhDBBhrBBtJAGkgDaCANwASfD3AUEdmA8edh3yNnZ7/vsLt7J4TD4XDYB1BAsLXHGyAFlMnawwoysRBCSSmrpbN0Igq4UnPZWsYHMj74tgMiwDNYp4AT3xRWZZqgGLgbiJT8Ei0hVDWbh53vXlMnfSKL/R2/FfDoiOgIdftPETp2QrK+5B4S6zKNUGoo0KbAsBFOERpLhe1r3pIJ1pbRjY4xRfkUQgRSynyGzzBAvvkxtWSUoUyOxQIeOjLT90uyyiSnbn5n9Ne+xGDO2ZZTQAhc/tTVbVWhHkGP+gUQUzdB2NkT1d+VkMPhcMzgBQ1xh81FBGBqAAAAAElFTkSuQmCC";
        public static readonly string Angle07 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAALhJREFUSInt0G0NwjAUheFTgoBJmIRJQAIOGAqwAg6QgAMqYRImYQ5eflCS5rIsG1tLluwk/dHPp/dKW1Yf4J4FAciCJIViJBlkkTkQUAAX4LC3iKRTz4VnNG3DkKRGUmeOl2EcJVWSzs45P1jJAqntj1eJtEBl27+T5O3ijNwkVc65pncXqGdU0PHuSjnqKxOxDniEO8XkugcwD1zD/lf/f0oftsjDY7BkkMWSQjGWHPpgWaAtf88LHkszroHxoJMAAAAASUVORK5CYII=";
        /// <summary>
        /// No validation happens on these strings. If one were cut short or altered, the class
        /// would still load, and the error would appear only where a caller decodes it.
        /// </summary>
        public static readonly string Angle08 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQxJREFUWIXtlWFtwzAQRr8bgjJYIITBymAbghVCIZTByqBlMAgNhAxBMwQLg7cfjjSrUh2ndTJpuiflj3Nxnk93Z8lxHOdvsXs+BmpJT5LWkj7NbFfEaoJABbwBB+CbX3pgtYTACngG3oEz19ksIfOSEIhpSv73IfGuzdyjqFASoMvM0gmolhA6ZgpBKPJ5a2lCHcV8MFfHEbrsFs7Aei6p9kYpCPOqbG0B+zuEINTWgTDVRxm9OobUn6KlV0m1pI2kx4nn6xTGRDs8X2bWTdxDik57vFivgR3QZGarH2K31zKWdbkSpnEtqTKzPhFXS6qG2JhGUm9mucN2VGgLLHuTpyjeKY7jOI7zj/kBUZFEIhGKfD8AAAAASUVORK5CYII=";
        public static readonly string Angle09 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAPFJREFUWIXtluENgjAQRlsnYATcwBHYQDaQEdxARnAD2QA30Q1kA9zg+aNECRZpMWcx6ftJruHlu96lSkUikQUB5MAmtMcTXrRADeyANJRMxjg34ARsgeRXQuUHoSEX4DAnvZVHbe5Ru1ZKaa114+njBpB4pFOJtw0zXS74pGjFtWWZY93XQk4AjUfLZNcAkHrIAFTSQkXvZ1fcxl8uJeAM3IGi921KqpQU2mMZY8x4j9HazogzISWX0kypMCl1UscRqTqIUCeVYy7/kGL6tJxUYmlhS+hHHWaZVouS6sQSzGJ922WLANgQ6skbiUQi/8oDCfKBZp5W8ZAAAAAASUVORK5CYII=";
        /// <summary>
        /// Initializers run in declaration order during type initialization, but none reads another
        /// field, so the order here does not change any value.
        /// </summary>
        public static readonly string Angle10 = "iVBORw0KGgoAAAANSUhEUgAAABoAAAAaCAYAAACpSkzOAAAABHNCSVQICAgIfAhkiAAAAMhJREFUSIm91FERgzAMBuA/U4AEpEzCJCBhErAwBbMwCUhAQiUwBT8vbNfbrZCkKXmES74kpQDGIDmQfFrzPMgn2mA/SBusgMRiB0gMpkTqMCPiw5yIDatEfJNl+LRTdNLUuCit2dWhA0pnQXvrUU2rgkRkBvAuvF7CoC1Uhx4BvWoasEKl9cVBIrKgPFVskOz/XNirJteyOohIAvBwdWkNkh3JlE00aPJMEwHfs7plj3prDVNkf/mq+2XFujOwkeS9ObRhh5/4CpH705JG8Qi8AAAAAElFTkSuQmCC";
        public static readonly string Angle11 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAARhJREFUWIXtltENgjAQhn+M7zoCI+gEdARGcAMdwQ10BEfACWQENsANdIPfB2tsIsiVthaTfi8k5ICvd0evQCKR+GNIKpKrmAIrkluSF7452rxj7iiQAygAKAAlgGVHWOHyDYlESfJAsqWcLtFOZiOcGgBrALnFM+WI79ihM3UVZugUXMgQawRC7S+F7sIsiX7/MT1kymwALIThShLkJAS7ZhUJOTFQoobk3ijpLbSMGhBSOi4nWZn3Qgntv8h8jAu9gHD7kbHqrlKJd2afQn37T5zp3iOziyLTI1RHk+kRshm2wYWsDmGhhOoQ2XEZHXd9PWdZdvUhA7gJvZq48iHiDJ8H+vjNbELSW6m8wOd5aDpMqlyJhOYBAh4QRViOdo0AAAAASUVORK5CYII=";
        /// <summary>
        /// Angle12 closes the set. Adding an angle means adding a field here and, if the
        /// anticlockwise arc needs it too, a field of the same name in
        /// RadialArcAntiClockwiseIndicators, so that the two classes stay interchangeable by member
        /// name.
        /// </summary>
        public static readonly string Angle12 = "iVBORw0KGgoAAAANSUhEUgAAACQAAAAkCAYAAADhAJiYAAAABHNCSVQICAgIfAhkiAAAAQFJREFUWIXtlOENgjAQRi9OwAiMwAYyghvoBjqCG+gGsoFsYEfACWQD2eD5w5JUpFBIKzHp+1laeL37OJFIJBL5c4AEUMAJWC/tIyIiwJFPrsAeyJaUqunnCVyALZD+Uii3CHV5DL1n5dGpEpHGYd996KEXId2Km4gkDtuVj28OyWQ6J66EC/oMmdGWzm6Zvqlrm1rKIEITM2MSJj9ANaFNJv7nEN9TuY8a2AGlsVaFkEldRCz7zyGECouIMkU6Z9qKbnzL9FVHAfnIuURXbuoPMCpkZqexVcRyNkiYa6Mqfm87QybTMsWiIi3AARidsj5wndSpiDhnJjhBQhmJRCJvXkkZHsCAhdszAAAAAElFTkSuQmCC";
    }
}
