// Module of CALRENO/_FAQ. The component shows the categories and opens and closes the answers
// itself; start() jumps to the category a link points at (#faq-Category) once the list is drawn.
export function start(dotNetRef) {
    const id = decodeURIComponent(window.location.hash.substring(1));
    const element = id ? document.getElementById(id) : null;
    if (element) {
        element.scrollIntoView();
    }
}
