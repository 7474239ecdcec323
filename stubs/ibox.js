/* Stand-in for the ibox popup script that LiveHelper registers (the original is not served by any
   registry here): each a[rel=ibox] opens, on click, a box over the page with the link's title and
   the inner HTML of the element that its href names. */
(function () {
    function close() {
        var overlay = document.getElementById('ibox_overlay');
        if (overlay) overlay.parentNode.removeChild(overlay);
    }

    function open(link) {
        var source = document.getElementById(link.getAttribute('href').substring(1));
        if (!source) return;
        close();
        var overlay = document.createElement('div');
        overlay.id = 'ibox_overlay';
        overlay.innerHTML = '<div id="ibox_box"><a href="#" id="ibox_close">Close</a>' +
            '<h3 id="ibox_title"></h3><div id="ibox_content"></div></div>';
        document.body.appendChild(overlay);
        document.getElementById('ibox_title').textContent = link.title;
        document.getElementById('ibox_content').innerHTML = source.innerHTML;
        overlay.onclick = function (e) {
            if (e.target === overlay || e.target.id === 'ibox_close') {
                e.preventDefault();
                close();
            }
        };
    }

    window.addEventListener('load', function () {
        var links = document.querySelectorAll('a[rel=ibox]');
        for (var i = 0; i < links.length; i++) {
            links[i].onclick = function (e) {
                e.preventDefault();
                open(this);
            };
        }
    });
})();
