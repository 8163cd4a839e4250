/*
 * Blazor component that lets the user choose how many threads a job of the given Mode may use and,
 * while the opposing job also runs, how those threads are split between the two jobs.
 * ResourceThreads is the total and is capped at RuntimeState's recommended count.
 * AllocationThreads is this job's share, and it is pulled below the total whenever the total is
 * set. OnInitialized seeds both values from the runtime state, falling back to defaults on zero,
 * and BuildRenderTree binds MudBlazor sliders to the two properties. Callers read the final split
 * through GetAllocatedThreads and GetOpposingAllocatedThreads.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;
using RuntimeState = Renbelia.Allatec.Vault.Data.State.RuntimeState;

namespace Renbelia.Allatec.Vault.Shared
{
    public class JobResourceAllocation : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; }

        [Parameter]
        [EditorRequired]
        public RuntimeState.JobType Mode { get; set; }

        private int resource_threads;
        private int allocation_threads;

        public int ResourceThreads
        {
            get => resource_threads;
            // Clamps the value to the range 0 to the recommended count, then lowers
            // AllocationThreads to one below the new total so that at least one thread is left for
            // the opposing job. For example, with a recommended count of 8, a value of 12 and an
            // allocation of 9 end as 8 and 7. A total of 0 asks for an allocation of -1, which the
            // AllocationThreads setter raises to 0.
            set
            {
            // Internal limiting, ensures binding is always reflective
            if (value > RuntimeState.GetRecommendedThreadCount())
            {
                value = RuntimeState.GetRecommendedThreadCount();
            }
            if (value < 0)
            {
                value = 0;
            }
            resource_threads = value;

            // Internal clamping
            if (AllocationThreads > resource_threads - 1)
            {
                AllocationThreads = resource_threads - 1;
            }

            }
        }
        public int AllocationThreads
        {
            get => allocation_threads;
            // Only the lower bound is applied here; the upper bound against the total is applied
            // from the ResourceThreads setter.
            set
            {
            // Internal limiting, ensures binding is always reflective
            if (value < 0)
            {
                value = 0;
            }
            allocation_threads = value;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: block; width: 100%;");

            // The total slider runs from 1 to the recommended count and is locked while the job of
            // this Mode is running. Its label shows the total as a share of the recommended count,
            // so 6 of 8 reads 75%.
            builder.OpenComponent<MudSlider<int>>(2);
            builder.AddAttribute(3, "Min", 1);
            builder.AddAttribute(4, "Max", RuntimeState.GetRecommendedThreadCount());
            builder.AddAttribute(5, "TickMarks", true);
            builder.AddAttribute(6, "Disabled", app_data.State.Runtime.IsRunning(Mode));
            builder.AddAttribute(7, "Value", ResourceThreads);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => { ResourceThreads = value; }));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(10, "CPU Usage: ");
                content.AddContent(11, GetPercentage(resource_threads, RuntimeState.GetRecommendedThreadCount()));
            }));
            builder.CloseComponent();

            // The split slider appears only while the opposing job runs and there are more than
            // two threads. Its range of 1 to total-1 gives each job at least one thread, and the
            // spacer below leaves room for the tick labels.
            if (app_data.State.Runtime.IsOpposingJobRunning(Mode) && resource_threads > 2)
            {
                builder.OpenComponent<MudSlider<int>>(12);
                builder.AddAttribute(13, "Min", 1);
                builder.AddAttribute(14, "Max", resource_threads - 1);
                builder.AddAttribute(15, "TickMarks", true);
                builder.AddAttribute(16, "TickMarkLabels", GetLabels());
                builder.AddAttribute(17, "Disabled", app_data.State.Runtime.IsRunning(Mode));
                builder.AddAttribute(18, "Value", AllocationThreads);
                builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => { AllocationThreads = value; }));
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(21, "Allocation");
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(22, "<div style=\"height: 50px;\"></div>");
            }

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // ResourceThreads is set first, so its clamp runs before the stored allocation is
            // loaded. A zero from the runtime counts as unset: the total falls back to the
            // recommended count, and the share falls back to half the total with integer division,
            // so 7 gives 3.
            ResourceThreads = app_data.State.Runtime.GetTotalThreadCount();
            AllocationThreads = app_data.State.Runtime.GetThreadCount(Mode);
            if(ResourceThreads == 0)
            {
                ResourceThreads = RuntimeState.GetRecommendedThreadCount();
            }
            if (AllocationThreads == 0)
            {
                AllocationThreads = ResourceThreads / 2;
            }

            base.OnInitialized();
        }

        /// <summary>
        /// Without an opposing job, this job takes the whole total; otherwise it takes only its
        /// slider share.
        /// </summary>
        public int GetAllocatedThreads()
        {
            if (app_data.State.Runtime.IsOpposingJobRunning(Mode))
            {
                return AllocationThreads;
            }
            else
            {
                return ResourceThreads;
            }
        }

        /// <summary>
        /// Returns the remainder of the total after this job's share, so a total of 8 with 3
        /// allocated leaves 5.
        /// </summary>
        public int GetOpposingAllocatedThreads()
        {
            return ResourceThreads - AllocationThreads;
        }

        /// <summary>
        /// Builds one entry per thread of the total. Every entry is null except index 0, which
        /// holds this job's name and share, and index total-2, which holds the opposing job's name
        /// and the remaining share. For example, a total of 8 and a share of 3 gives 37% at index 0
        /// and 62% at index 6.
        /// </summary>
        private string[] GetLabels()
        {
            return Enumerable.Range(0, resource_threads).Select(x => x == 0
            ? $"{RuntimeState.GetJobName(Mode)} {GetPercentage(AllocationThreads, resource_threads)}"
            : x == resource_threads - 2
            ? $"{RuntimeState.GetOpposingJobName(Mode)} {GetInversePercentage(AllocationThreads, resource_threads)}"
            : null
            ).ToArray();
        }

        /// <summary>
        /// The int cast truncates the percentage toward zero, so 3/8 is 37.5 and gives 37%. The
        /// denominator must be nonzero, because decimal division by zero throws
        /// DivideByZeroException.
        /// </summary>
        private string GetPercentage(int numerator, int denominator)
        {
            return ((int)(((decimal)numerator / (decimal)denominator) * 100.0M)).ToString() + "%";
        }

        /// <summary>
        /// Computes the complement of GetPercentage and truncates it separately, so the two labels
        /// can add up to 99, as with 37% and 62%.
        /// </summary>
        private string GetInversePercentage(int numerator, int denominator)
        {
            return ((int)((1.0M - (decimal)numerator / (decimal)denominator) * 100.0M)).ToString() + "%";
        }
    }
}
