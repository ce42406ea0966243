/*
 * Predicts how a fixed budget of 10 × 60 = 600 units splits into driving and rest segments,
 * returned as a list of ActivityElement. GetPredictedRadialArc resets the shared static budget and
 * list and chooses CourseRest or CourseDriving. These helpers chain into each other and into
 * ReturnQueueFromPage4 and ReturnPredictionQueueFromConvergence. Each segment is subtracted from
 * remainingTimeInRadialArc, and one that is too long is cut to fit, so the durations never add up
 * to more than 600. Segments are added with AddFirst, so the list is newest-first and its last
 * node is the first predicted segment.
 */
using System;
using System.Collections.Generic;

namespace TachoGraphApp.ViewModels.QUARIREXCounterAlgo
{
    public class RadialArcUtil
    {
        /// <summary>
        /// The helpers take the list as a parameter of the same name, which hides this field inside
        /// them; only GetPredictedRadialArc assigns the field.
        /// </summary>
        static ObservableLinkedList<ActivityElement> predictionQueue = new ObservableLinkedList<ActivityElement>();
        /// <summary>
        /// Budget still to fill. It never goes below 0, because a segment longer than what is left
        /// is shortened to it and the budget set to 0.
        /// </summary>
        static long remainingTimeInRadialArc = 10 * 60;
        public static ObservableLinkedList<ActivityElement> GetPredictedRadialArc(RadialArcParameters objRadiaArcParameters)
        {
            // Reset at the start of every call; otherwise a second prediction would start from the
            // previous call's leftover budget.
            remainingTimeInRadialArc = 10 * 60;
            predictionQueue = new ObservableLinkedList<ActivityElement>();
            // E of 2 or 1 picks the course directly, and a zero A or C switches to the other
            // course; any other E compares K with I. Example: E = 2 with A = 0 goes to
            // CourseDriving; E = 1 with C = 0 goes to CourseRest.
            if (objRadiaArcParameters.E == 2 || objRadiaArcParameters.E == 1)
            {
                if (objRadiaArcParameters.E == 2)
                {
                    if (objRadiaArcParameters.A != 0)
                    {
                        predictionQueue = CourseRest(predictionQueue, objRadiaArcParameters);
                    }
                    else
                    {
                        predictionQueue = CourseDriving(predictionQueue, objRadiaArcParameters);
                    }
                }
                else
                {
                    if (objRadiaArcParameters.C != 0)
                    {
                        predictionQueue = CourseDriving(predictionQueue, objRadiaArcParameters);
                    }
                    else
                    {
                        predictionQueue = CourseRest(predictionQueue, objRadiaArcParameters);
                    }
                }
            }
            else if (objRadiaArcParameters.K <= objRadiaArcParameters.I)
            {
                // Other E values: K not above I, ties included, starts with rest; otherwise
                // driving.
                predictionQueue = CourseRest(predictionQueue, objRadiaArcParameters);
            }
            else
            {
                predictionQueue = CourseDriving(predictionQueue, objRadiaArcParameters);
            }
            return predictionQueue;
        }

        /// <summary>
        /// Starts with a rest of A. For A below 600 it then continues either through CourseDriving
        /// (when C is positive) or with driving G, rest 45, driving S − G and a filling rest. An A
        /// of 600 or more gives one rest for the whole budget. Example: A = 30, C = 0, G = 200, S =
        /// 270 gives rest 30, driving 200, rest 45, driving 70, rest 255, totalling 600.
        /// </summary>
        private static ObservableLinkedList<ActivityElement> CourseRest(ObservableLinkedList<ActivityElement> predictionQueue, RadialArcParameters objRadiaArcParameters)
        {
            if (objRadiaArcParameters.A < 10 * 60)
            {
                // Not guarded by RadialArcCover: CourseRest is only called from
                // GetPredictedRadialArc, while the whole budget is still left.
                ActivityElement activityElement = new ActivityElement(ActivityElement.REST, objRadiaArcParameters.A);
                
                // The clamp pattern used for every segment: cut the duration to the remaining
                // budget and zero it, or subtract the duration.
                if (activityElement.duration > remainingTimeInRadialArc)
                {
                    activityElement.duration = remainingTimeInRadialArc;
                    remainingTimeInRadialArc = 0;
                }
                else
                {
                    remainingTimeInRadialArc -= activityElement.duration;
                }
                // AddFirst puts each new segment at the head, so list order is the reverse of
                // prediction order.
                predictionQueue.AddFirst(activityElement);
                // A positive C hands over to CourseDriving, which adds driving C next and carries
                // on from there.
                if (objRadiaArcParameters.C > 0)
                {
                    predictionQueue = CourseDriving(predictionQueue, objRadiaArcParameters);
                }
                else if (!RadialArcCover)
                {
                    // Without C, driving G is predicted next.
                    ActivityElement activityElement2 = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.G);
                    if (activityElement2.duration > remainingTimeInRadialArc)
                    {
                        activityElement2.duration = remainingTimeInRadialArc;
                        remainingTimeInRadialArc = 0;
                    }
                    else
                    {
                        remainingTimeInRadialArc -= activityElement2.duration;
                    }
                    predictionQueue.AddFirst(activityElement2);
                    // S above G leaves room for a 45 break, driving S − G, and then a rest filling
                    // the rest of the budget.
                    if (objRadiaArcParameters.S > objRadiaArcParameters.G)
                    {
                        if (!RadialArcCover)
                        {
                            ActivityElement activityElement3 = new ActivityElement(ActivityElement.REST, 45L);
                            if (activityElement3.duration > remainingTimeInRadialArc)
                            {
                                activityElement3.duration = remainingTimeInRadialArc;
                                remainingTimeInRadialArc = 0;
                            }
                            else
                            {
                                remainingTimeInRadialArc -= activityElement3.duration;
                            }
                            predictionQueue.AddFirst(activityElement3);
                            if (!RadialArcCover)
                            {
                                ActivityElement activityElement4 = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.S - objRadiaArcParameters.G);
                                if (activityElement4.duration > remainingTimeInRadialArc)
                                {
                                    activityElement4.duration = remainingTimeInRadialArc;
                                    remainingTimeInRadialArc = 0;
                                }
                                else
                                {
                                    remainingTimeInRadialArc -= activityElement4.duration;
                                }
                                predictionQueue.AddFirst(activityElement4);
                                if (!RadialArcCover)
                                {
                                    // Its duration equals the remaining budget, so the else branch
                                    // brings the budget to exactly 0.
                                    ActivityElement activityElement5 = new ActivityElement(ActivityElement.REST, remainingTimeInRadialArc);
                                    if (activityElement5.duration > remainingTimeInRadialArc)
                                    {
                                        activityElement5.duration = remainingTimeInRadialArc;
                                        remainingTimeInRadialArc = 0;
                                    }
                                    else
                                    {
                                        remainingTimeInRadialArc -= activityElement5.duration;
                                    }
                                    predictionQueue.AddFirst(activityElement5);
                                }
                            }
                        }
                    }
                    else if (!RadialArcCover)
                    {

                        // S not above G: the rest of the arc becomes one segment with a null
                        // activity.
                        predictionQueue.AddFirst(new ActivityElement(null, remainingTimeInRadialArc));
                    }
                }
            }
            else if (!RadialArcCover)
            {
                // A of 600 or more: a single rest of 600 covers the whole arc.
                ActivityElement activityElement = new ActivityElement(ActivityElement.REST, 10 * 60);
                if (activityElement.duration > remainingTimeInRadialArc)
                {
                    activityElement.duration = remainingTimeInRadialArc;
                    remainingTimeInRadialArc = 0;
                }
                else
                {
                    remainingTimeInRadialArc -= activityElement.duration;
                }
                predictionQueue.AddFirst(activityElement);
            }
            return predictionQueue;
        }
        /// <summary>
        /// True once the budget is used up; each later step checks it so nothing is added beyond
        /// the clamp.
        /// </summary>
        private static bool RadialArcCover { get => remainingTimeInRadialArc <= 0; }

        /// <summary>
        /// Starts with driving C, then compares S, C and G. If S equals C, a rest fills the
        /// remainder. If C ≤ G, C + G &gt; S and S ≥ G, it adds rest 45, driving S − C and a
        /// filling rest. If C + G ≤ S, it hands over to ReturnQueueFromPage4. Otherwise a
        /// null-activity segment fills the remainder. Example: C = 120, G = 270, S = 300 gives
        /// driving 120, rest 45, driving 180, rest 255.
        /// </summary>
        private static ObservableLinkedList<ActivityElement> CourseDriving(ObservableLinkedList<ActivityElement> predictionQueue, RadialArcParameters objRadiaArcParameters)
        {
            
            // Built before the cover check; if no budget is left, it is discarded and the list
            // comes back unchanged.
            ActivityElement element1 = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.C);
            if (!RadialArcCover)
            {
                if (element1.duration > remainingTimeInRadialArc)
                {
                    element1.duration = remainingTimeInRadialArc;
                    remainingTimeInRadialArc = 0;
                }
                else
                {
                    remainingTimeInRadialArc -= element1.duration;
                }
                predictionQueue.AddFirst(element1);
                // S equal to C: one rest segment fills the remainder of the arc.
                if (objRadiaArcParameters.S == objRadiaArcParameters.C)
                {
                    ActivityElement element5 = new ActivityElement(ActivityElement.REST, remainingTimeInRadialArc);
                    if (!RadialArcCover)
                    {
                        if (element5.duration > remainingTimeInRadialArc)
                        {
                            element5.duration = remainingTimeInRadialArc;
                            remainingTimeInRadialArc = 0;
                        }
                        else
                        {
                            remainingTimeInRadialArc -= element5.duration;
                        }
                        predictionQueue.AddFirst(element5);
                    }
                }
                else if (objRadiaArcParameters.C <= objRadiaArcParameters.G)
                {
                    // With S at least G the prediction continues with a break; with S below G the
                    // remainder becomes a null-activity segment.
                    if (objRadiaArcParameters.C + objRadiaArcParameters.G > objRadiaArcParameters.S)
                    {
                        if (objRadiaArcParameters.S >= objRadiaArcParameters.G)
                        {
                            if (!RadialArcCover)
                            {
                                ActivityElement element2 = new ActivityElement(ActivityElement.REST, 45L);
                                if (element2.duration > remainingTimeInRadialArc)
                                {
                                    element2.duration = remainingTimeInRadialArc;
                                    remainingTimeInRadialArc = 0;
                                }
                                else
                                {
                                    remainingTimeInRadialArc -= element2.duration;
                                }
                                predictionQueue.AddFirst(element2);
                                if (!RadialArcCover)
                                {
                                    // Driving S − C; e.g. S = 300 and C = 120 give 180.
                                    ActivityElement element3 = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.S - objRadiaArcParameters.C);
                                    if (element3.duration > remainingTimeInRadialArc)
                                    {
                                        element3.duration = remainingTimeInRadialArc;
                                        remainingTimeInRadialArc = 0;
                                    }
                                    else
                                    {
                                        remainingTimeInRadialArc -= element3.duration;
                                    }
                                    predictionQueue.AddFirst(element3);
                                    if (!RadialArcCover)
                                    {
                                        ActivityElement element4 = new ActivityElement(ActivityElement.REST, remainingTimeInRadialArc);
                                        if (element4.duration > remainingTimeInRadialArc)
                                        {
                                            element4.duration = remainingTimeInRadialArc;
                                            remainingTimeInRadialArc = 0;
                                        }
                                        else
                                        {
                                            remainingTimeInRadialArc -= element4.duration;
                                        }
                                        predictionQueue.AddFirst(element4);
                                    }
                                }
                            }
                        }
                        else if (!RadialArcCover)
                        {

                            predictionQueue.AddFirst(new ActivityElement(null, remainingTimeInRadialArc));
                        }
                    }
                    else
                    {
                        // C + G not above S: ReturnQueueFromPage4 continues from the driving C
                        // just added.
                        predictionQueue = ReturnQueueFromPage4(objRadiaArcParameters, predictionQueue);
                    }
                }
                else if (!RadialArcCover)
                {

                    // C above G: the remainder becomes one null-activity segment.
                    predictionQueue.AddFirst(new ActivityElement(null, remainingTimeInRadialArc));
                }
            }
            return predictionQueue;
        }

        /// <summary>
        /// Looks at the newest segment and adds a rest after it: A if it is driving, 45 if it is
        /// rest, then continues in ReturnPredictionQueueFromConvergence. The list must be non-empty
        /// and its head must have a non-null activity, since .Value on a null bool? throws. From
        /// CourseDriving the head is the driving C just added.
        /// </summary>
        private static ObservableLinkedList<ActivityElement> ReturnQueueFromPage4(RadialArcParameters objRadiaArcParameters, ObservableLinkedList<ActivityElement> predictionQueue)
        {
            LinkedListNode<ActivityElement> linkedListNode = predictionQueue.First;
            if (linkedListNode.Value != null)
            {
                if (linkedListNode.Value.activity.Value)
                {
                    if (!RadialArcCover)
                    {
                        ActivityElement element2 = new ActivityElement(ActivityElement.REST, objRadiaArcParameters.A);
                        
                        if (element2.duration > remainingTimeInRadialArc)
                        {
                            element2.duration = remainingTimeInRadialArc;
                            remainingTimeInRadialArc = 0;
                        }
                        else
                        {
                            remainingTimeInRadialArc -= element2.duration;
                        }
                        predictionQueue.AddFirst(element2);
                    }
                    // Convergence runs even if the rest was skipped; it checks RadialArcCover
                    // itself.
                    predictionQueue = ReturnPredictionQueueFromConvergence(objRadiaArcParameters, predictionQueue);
                }
                else
                {
                    if (!RadialArcCover)
                    {
                        ActivityElement element3 = new ActivityElement(ActivityElement.REST, 45L);
                        if (element3.duration > remainingTimeInRadialArc)
                        {
                            element3.duration = remainingTimeInRadialArc;
                            remainingTimeInRadialArc = 0;
                        }
                        else
                        {
                            remainingTimeInRadialArc -= element3.duration;
                        }
                        predictionQueue.AddFirst(element3);
                    }
                    predictionQueue = ReturnPredictionQueueFromConvergence(objRadiaArcParameters, predictionQueue);
                }
            }
            return predictionQueue;
        }

        /// <summary>
        /// Adds driving G and rest 45. Then it adds driving S − (C + G) when S exceeds C + G,
        /// otherwise driving S. A final rest fills the budget, and each step runs only while budget
        /// remains. Example after driving 60 and a rest of A = 0: G = 120, S = 270 gives driving
        /// 120, rest 45, driving 90, rest 285, totalling 600 with the earlier 60.
        /// </summary>
        private static ObservableLinkedList<ActivityElement> ReturnPredictionQueueFromConvergence(RadialArcParameters objRadiaArcParameters, ObservableLinkedList<ActivityElement> predictionQueue)
        {
           
            if (!RadialArcCover)
            {
                ActivityElement element = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.G);
                if (element.duration > remainingTimeInRadialArc)
                {
                    element.duration = remainingTimeInRadialArc;
                    remainingTimeInRadialArc = 0;
                }
                else
                {
                    remainingTimeInRadialArc -= element.duration;
                }
                predictionQueue.AddFirst(element);
                if (!RadialArcCover)
                {
                    ActivityElement activityElement = new ActivityElement(ActivityElement.REST, 45L);
                    if (activityElement.duration > remainingTimeInRadialArc)
                    {
                        activityElement.duration = remainingTimeInRadialArc;
                        remainingTimeInRadialArc = 0;
                    }
                    else
                    {
                        remainingTimeInRadialArc -= activityElement.duration;
                    }
                    predictionQueue.AddFirst(activityElement);
                    if (!RadialArcCover)
                    {
                        // Reached through ReturnQueueFromPage4, S is at least C + G, so equality
                        // takes the else branch and drives S.
                        if (objRadiaArcParameters.S > objRadiaArcParameters.C + objRadiaArcParameters.G)
                        {
                            ActivityElement element2 = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.S - (objRadiaArcParameters.C + objRadiaArcParameters.G));
                            if (element2.duration > remainingTimeInRadialArc)
                            {
                                element2.duration = remainingTimeInRadialArc;
                                remainingTimeInRadialArc = 0;
                            }
                            else
                            {
                                remainingTimeInRadialArc -= element2.duration;
                            }
                            predictionQueue.AddFirst(element2);
                        }
                        else
                        {
                            ActivityElement element2 = new ActivityElement(ActivityElement.DRIVING, objRadiaArcParameters.S);
                            if (element2.duration > remainingTimeInRadialArc)
                            {
                                element2.duration = remainingTimeInRadialArc;
                                remainingTimeInRadialArc = 0;
                            }
                            else
                            {
                                remainingTimeInRadialArc -= element2.duration;
                            }
                            predictionQueue.AddFirst(element2);
                        }
                        if (!RadialArcCover)
                        {
                            // Closing rest equal to the remaining budget, which leaves it at
                            // exactly 0.
                            ActivityElement element3 = new ActivityElement(ActivityElement.REST, remainingTimeInRadialArc);
                            if (element3.duration > remainingTimeInRadialArc)
                            {
                                element3.duration = remainingTimeInRadialArc;
                                remainingTimeInRadialArc = 0;
                            }
                            else
                            {
                                remainingTimeInRadialArc -= element3.duration;
                            }
                            predictionQueue.AddFirst(element3);
                        }
                    }
                }
            }
            return predictionQueue;
        }        
        
        /// <summary>
        /// Parses the characters from start up to, not including, end as hexadecimal; e.g.
        /// ("00FF12", 2, 4) reads "FF" and returns 255. Non-hex text throws FormatException, and
        /// end before start throws ArgumentOutOfRangeException.
        /// </summary>
        public static long GetMinutes(string fullString, int start, int end)
        {            
            return Convert.ToInt64(fullString.Substring(start, end - start), 16);
        }
    }
}
